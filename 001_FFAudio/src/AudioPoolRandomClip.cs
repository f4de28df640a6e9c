using System;
using UnityEngine;

/// <summary>
/// This class is used to grab audio from multiple lists. This is ideal for randomizing
/// effects like footsteps and possible grunges.
/// </summary>
[Serializable]
public class AudioPoolRandomClip : BaseAudioPoolClip
{
    public AudioPoolClip[] m_Clips;
    
    private AudioPoolClip m_CurrentClip;
    
    /// <summary>
    /// Returns the length in seconds of this random clip aka the first clip. In small 
    /// sizes there should not be any differences between most clips in size. If you 
    /// mean to utilize clips of variable length I do not encourage use this method.
    /// </summary>
    public float Length
    {
        // Uses only the first variant; throws if that variant has no clip assigned, unlike
        // AudioPoolClip.Length.
        get { return m_Clips != null && m_Clips.Length > 0  ? m_Clips[0].m_Clip.length : 0f; }
    }

    /// <summary>
    /// Last clip used and will only return a valid return should that clip be playing.
    /// </summary>
    public AudioPoolClip CurrentClip
    {
        // Null once the last played variant finishes, so callers cannot reach a finished variant
        // through this.
        get { return m_CurrentClip == null ? null : m_CurrentClip.IsPlaying() ? m_CurrentClip : null; }
    }

    /// <summary>
    /// Attempting to play this AudioClip.
    /// I know we are mixing representation because of AudioPoolManager reliance.
    /// </summary>
    /// <param name="lAudioSource"></param>
    /// <returns></returns>
    public AudioSource PlayClip(AudioSource lAudioSource = null)
    {
        if (m_Clips != null && m_Clips.Length > 0)
        {
            // The int overload of Random.Range excludes its max, so any index from 0 to Length-1
            // can be picked; with 3 variants that is 0, 1 or 2.
            m_CurrentClip = m_Clips[UnityEngine.Random.Range(0,m_Clips.Length)];
            // Stores the returned source here so the base Stop and Pitch act on this playback; it
            // stays null for delayed variants.
            return m_AudioSource = m_CurrentClip.PlayClip(lAudioSource);
        }
        return null;
    }

    /// <summary>
    /// Attempting to play this AudioClip but delaying return by a passed amount of time. Corutine will 
    /// not return a bool based value or any value for that matter.
    /// 
    /// I know we are mixing representation because of AudioPoolManager reliance.
    /// </summary>
    /// <param name="lAudioSource"></param>
    /// <returns></returns>

    public AudioSource PlayClipTimed(float lTime, AudioSource lAudioSource = null)
    {
        if (m_Clips != null && m_Clips.Length > 0)
        {
            m_CurrentClip = m_Clips[UnityEngine.Random.Range(0, m_Clips.Length)];
            // The source is not stored here, so the base Stop and Pitch do not reach the delayed
            // playback.
            return m_CurrentClip.PlayClipTimed(lTime, lAudioSource);
        }
        return null;
    }

    /// <summary>
    /// Returns an AudioPoolClip randomly selected from the clip pool of this random clip.
    /// </summary>
    /// <returns></returns>
    public AudioPoolClip GetClip()
    {
        if (m_Clips != null && m_Clips.Length > 0)
        {
            // Picks a variant without playing it and leaves CurrentClip unchanged.
            return m_Clips[UnityEngine.Random.Range(0, m_Clips.Length)];
        }
        return null;
    }
}
