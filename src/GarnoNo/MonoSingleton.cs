using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// One live instance per type. Instance finds the object in the scene when nothing live is
    /// cached, so a subclass with its own Awake still works; a second copy removes itself.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is looked up again.
                if (instance == null)
                {
                    SetInstance(FindObjectOfType<T>());
                }
                return instance;
            }
        }

        private static void SetInstance(T value)
        {
            // Set before Init so that Init may use Instance.
            instance = value;
            var singleton = value as MonoSingleton<T>;
            if (singleton != null)
            {
                singleton.Init();
            }
        }

        public virtual void Init()
        {
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                SetInstance(this as T);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Keeps the whole root object across scene loads, since only root objects can be kept.
        /// </summary>
        protected void KeepAcrossScenes()
        {
            DontDestroyOnLoad(transform.root.gameObject);
        }
    }
}
