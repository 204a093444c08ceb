// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener and AudioMixerGroup (nothing is heard).
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }

        public float length { get; private set; }

        // Lasts lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Channels and stream are ignored here; Unity's clip also records its channel count.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public static class AudioListener
    {
        static AudioListener()
        {
            StandIn.Driver.ResetHooks += () => volume = 1f;
        }

        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        private bool m_Started;
        private float m_StartTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        /// <summary>
        /// Volume is stored unclamped here, while Unity keeps AudioSource volume between 0 and 1.
        /// </summary>
        public float volume { get => m_Volume; set => m_Volume = value; }

        // Sound runs in real time, as in the engine: it does not slow down with Time.timeScale.
        public bool isPlaying =>
            m_Started && m_Clip != null && isActiveAndEnabled && Time.unscaledTime - m_StartTime < m_Clip.length;

        public void Play()
        {
            m_Started = true;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Started = false;
        }
    }
}
