// Stand-in for the engine's AudioClip: a named length in samples with no sound data.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples;
        [SerializeField] int m_Channels = 1;
        [SerializeField] int m_Frequency = 44100;
        [SerializeField] AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        public float length
        {
            get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
        }

        public int samples
        {
            get { return m_Samples; }
        }

        public int channels
        {
            get { return m_Channels; }
        }

        public int frequency
        {
            get { return m_Frequency; }
        }

        public AudioDataLoadState loadState
        {
            get { return m_LoadState; }
        }

        /// <summary>
        /// Unity loads the sample data here; this stub only marks the clip Loaded.
        /// </summary>
        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Samples = lengthSamples;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            return clip;
        }
    }
}
