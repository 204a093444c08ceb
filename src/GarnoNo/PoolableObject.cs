using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// An object handed out by the ObjectPooler. Init runs each time it is taken from the pool,
    /// CleanUp each time it goes back.
    /// </summary>
    public abstract class PoolableObject : RGMonoBehaviour
    {
        public abstract void Init();

        public abstract void CleanUp();

        /// <summary>
        /// Returns the object to the pool: cleaned up, inactive and parented under the pooler.
        /// </summary>
        public void Deactivate()
        {
            CleanUp();
            gameObject.SetActive(false);
            transform.SetParent(MonoSingleton<ObjectPooler>.Instance.transform, false);
        }
    }
}
