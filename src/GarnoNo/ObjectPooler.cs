using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Pool of PoolableObjects: the inactive children of this object are the free ones, and new
    /// ones are made from the prefab of the requested type.
    /// </summary>
    public class ObjectPooler : MonoSingleton<ObjectPooler>
    {
        [SerializeField] private List<PoolableObject> prefabs;

        public T GetPooledObject<T>() where T : PoolableObject
        {
            var pooled = FindFree<T>();
            if (pooled == null)
            {
                pooled = CreateNew<T>();
            }

            pooled.gameObject.SetActive(true);
            pooled.Init();
            return pooled;
        }

        // Types are compared exactly, since some pooled types derive from others
        // (RoadTurn and FullTurnRoad).
        private T FindFree<T>() where T : PoolableObject
        {
            foreach (var item in GetComponentsInChildren<T>(true))
            {
                if (item.GetType() == typeof(T) && item.transform.parent == transform && !item.gameObject.activeSelf)
                {
                    return item;
                }
            }
            return null;
        }

        private T CreateNew<T>() where T : PoolableObject
        {
            var prefab = prefabs.Find(p => p.GetType() == typeof(T));
            return (T)Instantiate(prefab, transform);
        }
    }
}
