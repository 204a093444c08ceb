// Stand-in for the Unity engine: Animator, keeping its parameters only (no states, no animation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Triggers are bools that stay set, since no transition ever consumes them.
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return m_Bools.TryGetValue(name, out var value) && value;
        }

        public void SetTrigger(string name)
        {
            m_Bools[name] = true;
        }

        public void ResetTrigger(string name)
        {
            m_Bools[name] = false;
        }
    }
}
