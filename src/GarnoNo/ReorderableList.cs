using System;
using System.Collections.Generic;

namespace GarnoNo
{
    /// <summary>
    /// A serializable list wrapper; concrete subclasses let the inspector show it as a reorderable
    /// list.
    /// </summary>
    [Serializable]
    public class ReorderableList<T>
    {
        public List<T> List = new List<T>();

        public T this[int index]
        {
            get { return List[index]; }
        }
    }
}
