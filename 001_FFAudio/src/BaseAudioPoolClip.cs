using UnityEngine;

[System.Serializable]
public class BaseAudioPoolClip
{
    /// <summary>
    /// The audio source currently being used to play this clip.
    /// </summary>
    protected AudioSource m_AudioSource;
    /// <summary>
    /// Returns the current pitch of this clip.
    /// </summary>
    public float Pitch
    {
        // Reports 1 when no source has been assigned yet, matching the AudioSource default pitch.
        get { return m_AudioSource != null ? m_AudioSource.pitch : 1f; }
        set { if (m_AudioSource != null) { m_AudioSource.pitch = value; } }
    }

    public void Stop()
    {
        if (m_AudioSource != null && m_AudioSource.isPlaying)
        {
            m_AudioSource.Stop();
        }
    }

    public bool IsPlaying()
    {
        // False until a play call has assigned a source, even if the clip is set up.
        return m_AudioSource == null ? false : m_AudioSource.isPlaying;
    }
}
