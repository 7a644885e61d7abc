using UnityEngine;

namespace CYDARIX
{
    public class LabelHolder : MonoBehaviour
    {
        public string label;
        private System.Action<State> _onStateChanged;

        private void Awake()
        {
            //We need to add our label to ParserManager therefor we need to make sure its done. Instance property doesn't promise that so we add this listener
            GameManager.OnAfterStateChanged += _onStateChanged = (s) =>
            {
                if (s == State.Loaded)
                {
                    ParserManager.Instance.AddLabel(label, gameObject);
                }
            };
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }
    }
}
