using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class AudioPoolClip : BaseAudioPoolClip
{
    public AudioClip m_Clip;

    [Range(0, 1)]
    public float m_Volume = .5f;

    [Range(0, 2)]
    [Tooltip("Default is 1")]
    public float m_Pitch = 1f;

    public bool  m_Loop;

    [FormerlySerializedAs("m_delay")]
    public float m_Delay;

    /// <summary>
    /// The length of the assigned clip in seconds. 
    /// </summary>
    public float Length
    {
        get { return m_Clip != null ? m_Clip.length : 0f; }
    }
    
    /// <summary>
    /// Attempting to play this AudioClip.
    /// </summary>
    /// <param name="lAudioSource"></param>
    /// <returns></returns>
    public AudioSource PlayClip(AudioSource lAudioSource = null)
    {
        if (m_Clip != null)
        {
            if (m_Delay > 0f)
            {
                // The delayed path does not store the source in m_AudioSource, so Stop, Pitch and
                // IsPlaying do not follow delayed playback.
                return AudioPoolManager.Instance.PlayClipTimed(this, lAudioSource, m_Delay);
            }
            // Keeps the source so Stop, Pitch and IsPlaying act on this playback; it can be null
            // if the pool was full.
            return m_AudioSource = AudioPoolManager.Instance.PlayClip(this, lAudioSource);
        }
        return null;
    }

    /// <summary>
    /// Attempting to play this AudioClip but delaying return by a passed amount of time. Corutine will 
    /// not return a bool based value or any value for that matter.
    /// </summary>
    /// <param name="lAudioSource"></param>
    /// <returns></returns>

    public AudioSource PlayClipTimed(float lTime, AudioSource lAudioSource = null)
    {
        if (m_Clip != null)
        {
            // Unlike PlayClip, a zero or negative time still goes through the timed queue and
            // plays on the next Update.
            return AudioPoolManager.Instance.PlayClipTimed(this, lAudioSource, lTime);
        }
        return null;
    }
}
