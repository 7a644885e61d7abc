using UnityEngine;

namespace CYDARIX
{
    public class LabelHolder : MonoBehaviour
    {
        public string label;

        private void Awake()
        {
            //We need to add our label to ParserManager therefor we need to make sure its done. Instance property doesn't promise that so we add this listener
            GameManager.OnAfterStateChanged += (s) =>
            {
                if (s == State.Loaded)
                {
                    ParserManager.Instance.AddLabel(label, gameObject);
                }
            };
        }
    }
}
