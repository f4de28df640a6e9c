using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace FFAudio
{
    /// <summary>
    /// FFSoundMarker is an easily accessible object for utilizing the FFSoundManager within the 
    /// Unity Editor. Use of this object requires manual assignment and not usage of the parent 
    /// manager. This is to for a complete separation of an editors preview settings and actual 
    /// referenced entry.
    /// </summary>
    [Serializable]
    public class FFSoundMarker
    {
        [SerializeField]
        [FormerlySerializedAs("m_Pool")]
        private string m_Collection;

        [SerializeField]
        private string m_Sound;

        public string Collection { get { return m_Collection; } }

        public string Sound { get { return m_Sound; } }

        public FFSoundMarker() { }

        /// <summary>
        /// Constructor allows you to set up your pool sounds all in one go. This constructor 
        /// is quite flexible in arguments and can be used not only by humans hard typing via 
        /// the code editor but also by code generated interfaces and a multitude of Editor 
        /// options.
        /// </summary>
        /// <param name="lCollection"> Collection used by the FFSoundManager to access this sound</param>
        /// <param name="lSound"> Sound name used by the collection to access this sound </param>
        public FFSoundMarker(string lCollection, string lSound)
        {
            SetSound(lCollection, lSound);
        }

        /// <summary>
        /// Constructor allows you to set up your pool sounds all in one go. This constructor 
        /// is quite flexible in arguments and can be used not only by humans hard typing via 
        /// the code editor but also by code generated interfaces and a multitude of Editor 
        /// options.
        /// </summary>
        /// <param name="lCollection"> Collection used by the FFSoundManager to access this sound</param>
        /// <param name="lSound"> Sound name used by the collection to access this sound </param>
        public void SetSound(string lCollection, string lSound)
        {
            m_Collection    = lCollection;
            m_Sound         = lSound;
        }

        /// <summary>
        /// Gets the clip that would be played assuming that the collection and the sound within this marker are valid.
        /// </summary>
        /// <returns></returns>
        public AudioPoolRandomClip GetClip()
        {
            // Uses the scene singleton, so this returns null and logs an error wherever no manager
            // exists.
            if(FFSoundManager.Instance != null)
            {
                FFSound lEntry = FFSoundManager.Instance.GetSound(Collection, Sound);
                if(lEntry != null)
                {
                    return lEntry.Audio;
                }
            }
            // Logged for both a missing manager and a missing sound, so the message does not tell
            // the two apart.
            Debug.LogError("Unable to locate FFSoundManager.Instance or no sound found matching this markers data.");
            return null;
        }

        public AudioSource Play(AudioSource lSource = null)
        {
            // The global SoundsOn switch is enforced here; when it is off, the passed source is
            // returned without playing anything.
            if(string.IsNullOrEmpty(m_Collection) == false && string.IsNullOrEmpty(m_Sound) == false && FFSoundManager.Instance != null && FFSoundManager.Instance.SoundsOn)
            {
                return FFSoundManager.Instance.Play(m_Collection, m_Sound, lSource);
            }
            return lSource;
        }
    }
}
