// Stand-in for the Unity engine: ParticleSystem with its play state and emission module (no particles).
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private MinMaxCurve m_RateOverDistance;
        private bool m_Playing;

        public bool isPlaying => m_Playing;

        public EmissionModule emission => new EmissionModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren)) system.m_Playing = true;
        }

        /// <summary>
        /// stopBehavior is ignored here; Unity's Stop uses it to decide whether live particles are
        /// kept or cleared.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var system in Systems(withChildren)) system.m_Playing = false;
        }

        public void Clear() { }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        // A handle onto the owning system: a copy still writes through to it.
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => m_System.m_RateOverTime;
                set => m_System.m_RateOverTime = value;
            }

            public MinMaxCurve rateOverDistance
            {
                get => m_System.m_RateOverDistance;
                set => m_System.m_RateOverDistance = value;
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            /// <summary>
            /// Holds only a constant here; Unity's MinMaxCurve also has modes, curves and a min-max
            /// range.
            /// </summary>
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
