using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Immediate manager of coding sound effects 
/// It does not control where sound effects should be placed.
/// It does not have an updating class
/// 
/// for billboarding sound effects use
/// https://answers.unity.com/questions/983529/cheap-way-to-put-audio-listener-back-to-head.html
/// </summary>
public class AudioPoolManager : SingletonMonoBehaviour<AudioPoolManager>
{
    /// <summary>
    /// The size of the listening pool, aka the health of the instances.
    /// </summary>
    [SerializeField]
    private int m_PreLoatCount = 16;

    /// <summary>
    /// Movable AudioListener parent.
    /// </summary>
    public Transform m_PositionTracking;
    
    /// <summary>
    /// List of preloaded and set up audiosources are pool for assigning.
    /// When an audioSource is being used it will be removed from the list and placed
    /// into the reserved federation list. Only when a playing AudioSource is finished 
    /// will it be moved back to the AudiosSourceStack.
    /// </summary>
    private List<AudioSource> m_AudiosSourceStack;
    
    /// <summary>
    /// List of AudioSource who where recently reserved and are currently playing.
    /// </summary>
    private List<AudioSource> m_ReservedAudiosSourceStack;

    /// <summary>
    /// Class collection of any wait timed AudioSourace playing.
    /// </summary>
    private List<AudioPoolClipTimed> m_TimedAudio;

    /// <summary>
    /// Used to find a reference to the active AudioListener 
    /// </summary>
    private AudioListener m_Listener;

    /// <summary>
    /// List of AudiosSource that should resume on UnPause.
    /// </summary>
    private List<AudioSource> m_RestoreOnUnpause;

    public override void Awake()
    {
        base.Awake();

        // Reserved list is created before the pool because FindAudioSource returns nothing while
        // it is null.
        m_ReservedAudiosSourceStack = new List<AudioSource>();
        AudioSource lAudio          = null;
        GameObject lBuilder         = null;

        m_Transform                 = transform;
        m_Listener                  = transform.GetComponentInChildren<AudioListener>();
        m_AudiosSourceStack         = new List<AudioSource>();
        // Pool size is fixed at startup; once every source is busy or reserved, play calls get
        // null.
        for (int loopPool = 0; loopPool < m_PreLoatCount; loopPool++)
        {
            lBuilder            = new GameObject();
            lBuilder.name       = "PickupAudio";

            lAudio                          = lBuilder.AddComponent<AudioSource>();
            // Pooled sources skip effects and listener effects so they play dry.
            lAudio.bypassEffects            = true;
            lAudio.bypassListenerEffects    = true;
            
            // base.transform is the current AudioPoolManager objects transform.
            lAudio.spatialBlend             = 0f;

            // Sources are parented under this object so they follow it when m_PositionTracking
            // moves it.
            Generic.ObjectAttach(lBuilder.transform, m_Transform);

            m_AudiosSourceStack.Add(lAudio);
        }
        m_TimedAudio = new List<AudioPoolClipTimed>();
    }

    private void Update()
    {
        if (m_TimedAudio.Count > 0)
        {
            // Iterates backwards so RemoveAt does not shift entries that are still to be visited.
            for (int loopTimed = m_TimedAudio.Count - 1; loopTimed >= 0; loopTimed--)
            {
                // Uses scaled deltaTime, so delays stretch with Time.timeScale and stop counting
                // while it is zero.
                m_TimedAudio[loopTimed].m_Time -= Time.deltaTime;
                if (m_TimedAudio[loopTimed].m_Time <= 0f)
                {
                    // If no source was free when the delay started, the stored source is null and
                    // a new search happens now.
                    PlayClip(m_TimedAudio[loopTimed].m_AudioPoolClip, m_TimedAudio[loopTimed].m_AudioSource);
                    m_TimedAudio.RemoveAt(loopTimed);
                }
            }
        }
        
        if (m_PositionTracking != null)
        {
            m_Transform.position = m_PositionTracking.position;
        }
    }

    public AudioSource PlayClipTimed(AudioPoolClip lPoolClip, AudioSource lAudioSource, float lTime)
    {
        if (lAudioSource == null)
        {
            // Reserving the source at once keeps it from being handed to another sound while this
            // one waits.
            lAudioSource = FindAudioSource();
        }

        m_TimedAudio.Add(new AudioPoolClipTimed(lPoolClip, lAudioSource, lTime));
        return lAudioSource;
    }

    public AudioSource PlayClip(AudioPoolClip lPoolClip, AudioSource lAudioSource)
    {
        return PlayClip(lPoolClip.m_Clip, lPoolClip.m_Volume, lPoolClip.m_Pitch, lPoolClip.m_Loop, lAudioSource);
    }

    public AudioSource PlayClip(AudioClip lClip, float lVolume, float lPitch, bool lLoop, AudioSource lAudioSource = null)
    {
        if (lAudioSource == null)
        {
            lAudioSource = FindAudioSource();
        }

        if (lAudioSource != null)
        {
            // Settings are applied before Play so the first samples already use this pitch, loop
            // and volume.
            lAudioSource.clip = lClip;
            lAudioSource.pitch = lPitch;
            lAudioSource.loop = lLoop;
            lAudioSource.volume = lVolume;
            lAudioSource.Play();

            // Remove reserved audiosource as we are now playing it.
            if (m_ReservedAudiosSourceStack.Contains(lAudioSource))
            {
                m_ReservedAudiosSourceStack.Remove(lAudioSource);
            }
        }

        return lAudioSource;
    }


    /// <summary>
    /// Finds an available AudioSource in the AudioPoolManager.
    /// </summary>
    private AudioSource FindAudioSource()
    {
        if (m_ReservedAudiosSourceStack != null)
        {
            for (int loopAudio = 0; loopAudio < m_AudiosSourceStack.Count; loopAudio++)
            {
                // A source counts as free only if it is neither playing, paused, nor waiting on a
                // delayed start.
                if (m_AudiosSourceStack[loopAudio].isPlaying == false && m_ReservedAudiosSourceStack.Contains(m_AudiosSourceStack[loopAudio]) == false
                    && (m_RestoreOnUnpause == null || m_RestoreOnUnpause.Contains(m_AudiosSourceStack[loopAudio]) == false))
                {
                    m_ReservedAudiosSourceStack.Add(m_AudiosSourceStack[loopAudio]);
                    return m_AudiosSourceStack[loopAudio];
                }
            }
        }
        return null;
    }



    public void Pause()
    {
        // Each call starts a fresh list, so pausing twice without UnPause loses the first set.
        m_RestoreOnUnpause = new List<AudioSource>();
        for (int loopStacks = 0; loopStacks < m_AudiosSourceStack.Count; loopStacks++)
        {
            // Only playing sources are recorded, so sounds that had stopped before the pause stay
            // stopped on resume.
            if (m_AudiosSourceStack[loopStacks].isPlaying)
            {
                m_AudiosSourceStack[loopStacks].Pause();
                m_RestoreOnUnpause.Add(m_AudiosSourceStack[loopStacks]);
            }
        }
    }

    public void UnPause()
    {
        if (m_RestoreOnUnpause != null)
        {
            for (int loopRestore = 0; loopRestore < m_RestoreOnUnpause.Count; loopRestore++)
            {
                m_RestoreOnUnpause[loopRestore].UnPause();
            }
            // Cleared so a second UnPause does not resume the same sources again.
            m_RestoreOnUnpause.Clear();
        }
    }

    protected class AudioPoolClipTimed
    {
        public AudioPoolClip    m_AudioPoolClip;
        public float            m_Time;
        public AudioSource      m_AudioSource;
        public AudioPoolClipTimed(AudioPoolClip lAudioPoolClip, AudioSource lAudioSource, float lTime)
        {
            m_AudioPoolClip = lAudioPoolClip;
            m_Time = lTime;
            m_AudioSource = lAudioSource;
        }
    }
}
