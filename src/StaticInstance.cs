using UnityEngine;

namespace CYDARIX
{
    public abstract class StaticInstance<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }
    }

    /// <summary>
    /// Keeps the first live instance; a later copy destroys its own GameObject.
    /// </summary>
    public abstract class Singleton<T> : StaticInstance<T> where T : MonoBehaviour
    {
        protected override void Awake()
        {
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }
            base.Awake();
        }
    }
}
