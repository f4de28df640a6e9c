// Stand-in for the engine's AudioSource: keeps its state and stops after its clip's length; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Live = new List<AudioSource>();

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] bool m_BypassEffects;
        [SerializeField] bool m_BypassListenerEffects;
        [SerializeField] bool m_BypassReverbZones;
        [SerializeField] int m_Priority = 128;
        [SerializeField] bool m_IgnoreListenerPause;
        [SerializeField] bool m_IgnoreListenerVolume;
        [SerializeField] float m_MinDistance = 1f;
        [SerializeField] float m_MaxDistance = 500f;
        [SerializeField] AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
        [SerializeField] float m_DopplerLevel = 1f;

        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_Time;
        [NonSerialized] double m_ScheduledStart = -1.0;
        [NonSerialized] double m_ScheduledEnd = -1.0;
        [NonSerialized] List<float> m_OneShots = new List<float>();
        [NonSerialized] bool m_WasActive;

        static AudioSource()
        {
            Engine.PostUpdate += Tick;
            Engine.OnReset += () => s_Live.Clear();
        }

        public AudioSource()
        {
            s_Live.Add(this);
        }

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                Sync();
                m_Clip = value;
            }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set
            {
                Sync();
                m_PlayOnAwake = value;
            }
        }

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = Mathf.Clamp01(value); }
        }

        public bool bypassEffects
        {
            get { return m_BypassEffects; }
            set { m_BypassEffects = value; }
        }

        public bool bypassListenerEffects
        {
            get { return m_BypassListenerEffects; }
            set { m_BypassListenerEffects = value; }
        }

        public bool bypassReverbZones
        {
            get { return m_BypassReverbZones; }
            set { m_BypassReverbZones = value; }
        }

        public int priority
        {
            get { return m_Priority; }
            set { m_Priority = Mathf.Clamp(value, 0, 256); }
        }

        public bool ignoreListenerPause
        {
            get { return m_IgnoreListenerPause; }
            set { m_IgnoreListenerPause = value; }
        }

        public bool ignoreListenerVolume
        {
            get { return m_IgnoreListenerVolume; }
            set { m_IgnoreListenerVolume = value; }
        }

        public float minDistance
        {
            get { return m_MinDistance; }
            set { m_MinDistance = value; }
        }

        public float maxDistance
        {
            get { return m_MaxDistance; }
            set { m_MaxDistance = value; }
        }

        public AudioRolloffMode rolloffMode
        {
            get { return m_RolloffMode; }
            set { m_RolloffMode = value; }
        }

        public float dopplerLevel
        {
            get { return m_DopplerLevel; }
            set { m_DopplerLevel = value; }
        }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0f, m_Clip != null ? m_Clip.length : 0f); }
        }

        /// <summary>True while the clip (or a one-shot) plays or waits on a scheduled start; false while paused.</summary>
        public bool isPlaying
        {
            get
            {
                Sync();
                return !m_Paused && (m_Playing || m_OneShots.Count > 0);
            }
        }

        public void Play()
        {
            PlayScheduled(-1.0);
        }

        public void PlayDelayed(float delay)
        {
            PlayScheduled(AudioSettings.dspTime + Math.Max(0f, delay));
        }

        /// <summary>Starts the clip when AudioSettings.dspTime reaches the given time.</summary>
        public void PlayScheduled(double time)
        {
            Sync();
            if (!CanPlay())
            {
                return;
            }
            m_Playing = m_Clip != null;
            m_Paused = false;
            m_Time = 0f;
            m_ScheduledStart = time;
            m_ScheduledEnd = -1.0;
        }

        public void SetScheduledStartTime(double time)
        {
            m_ScheduledStart = time;
        }

        public void SetScheduledEndTime(double time)
        {
            m_ScheduledEnd = time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Sync();
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (CanPlay())
            {
                m_OneShots.Add(clip.length);
            }
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_ScheduledStart = -1.0;
            m_ScheduledEnd = -1.0;
            m_OneShots.Clear();
        }

        public void Pause()
        {
            if (m_Playing || m_OneShots.Count > 0)
            {
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        bool CanPlay()
        {
            if (m_GameObject == null || m_GameObject.m_IsPrefab)
            {
                return false;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        // Acts on enable as the engine would: plays on awake when it becomes active, stops when it goes
        // inactive. Runs before a setting changes and each frame, as components get no OnEnable here.
        void Sync()
        {
            if (m_GameObject == null || m_GameObject.m_IsPrefab)
            {
                return;
            }
            bool active = isActiveAndEnabled;
            if (active == m_WasActive)
            {
                return;
            }
            m_WasActive = active;
            if (!active)
            {
                Stop();
            }
            else if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        static void Tick()
        {
            foreach (AudioSource s in s_Live.ToArray())
            {
                if (s.m_Destroyed)
                {
                    s_Live.Remove(s);
                    continue;
                }
                s.Sync();
                if (s.m_WasActive && !s.m_Paused && (!AudioListener.pause || s.m_IgnoreListenerPause))
                {
                    // A negative pitch still moves time forward here, whereas Unity plays the clip
                    // backwards.
                    s.Advance(Time.unscaledDeltaTime * Mathf.Abs(s.m_Pitch));
                }
            }
        }

        void Advance(float dt)
        {
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
            {
                m_OneShots[i] -= dt;
                if (m_OneShots[i] <= 0f)
                {
                    m_OneShots.RemoveAt(i);
                }
            }
            if (!m_Playing)
            {
                return;
            }
            double now = AudioSettings.dspTime;
            if (m_ScheduledEnd >= 0.0 && now >= m_ScheduledEnd)
            {
                m_Playing = false;
                m_Time = 0f;
                return;
            }
            if (m_ScheduledStart >= 0.0)
            {
                if (now < m_ScheduledStart)
                {
                    return;
                }
                dt = (float)Math.Min(dt, now - m_ScheduledStart);
                m_ScheduledStart = -1.0;
            }
            float length = m_Clip != null ? m_Clip.length : 0f;
            m_Time += dt;
            if (m_Time >= length)
            {
                if (m_Loop && length > 0f)
                {
                    m_Time %= length;
                }
                else if (!m_Loop)
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
        }
    }
}
