// Stand-in for the Unity engine: UnityEngine.Events (UnityAction and UnityEvent with persistent and runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Calls as the scene file holds them: a target and a method name; copied by Instantiate.
        [Serializable]
        private sealed class PersistentCall
        {
            public Object target;
            public string methodName;
        }

        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistentCalls(object arg)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                if (!Messages.Send(call.target, call.methodName, arg))
                {
                    Debug.LogError("Missing method " + call.methodName + " on " + call.target);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            InvokePersistentCalls(null);
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls(arg0);
            foreach (var listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
