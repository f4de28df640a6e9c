using System.Collections.Generic;
using UnityEngine;

namespace FFAudio
{
    /// <summary>
    /// SoundEntry is a data object meant to store a Named key value pair of a sound name and it's  
    /// corresponding AudioPoolRandomClip. FFSoundCollection is a collection of these SoundEntries 
    /// that can be utilized and accessed within FFSoundManager to perform commands such as play 
    /// sound named "X" in collection named "Y" and more.
    /// 
    /// For simplicity sake instances of this class and FFSoundCollection should always be considered 
    /// data containers only. Ideally you should not include any monobehaivours or classes deriving 
    /// from UnityEngine.Object in either. That said you are free to do so but must understand and 
    /// accept some maintanence nightmares, particularly if you are updating larger projects remotely 
    /// from different builds, platforms, etc. Morale of the story is that if you have a need to 
    /// expand upon these classes I strong suggest you maintain data purity and look to derive new 
    /// classes or file extensions.
    /// </summary>
    [System.Serializable]
    public class FFSound
    {
        [SerializeField]
        private string m_SoundName;

        [SerializeField]
        private AudioPoolRandomClip m_Audio;

        public string Name { get { return m_SoundName; } }

        public AudioPoolRandomClip Audio { get { return m_Audio; } }

        /// <summary>
        /// Basic constructor. This is required in order to serialize data instances.
        /// </summary>
        public FFSound()
        {
        }

        /// <summary>
        /// OPTIONAL full constructor, sets the unique name identifier and the clip in questions, providing 
        /// the arguments for this method. The purpose for to construct using pure data like this is to 
        /// isolate dependencies so this data class is trasportable/copiable beyond it's current 
        /// source/prototype. 
        /// </summary>
        /// <param name="lName">Unique identifying name for this entry</param>
        /// <param name="lClip">AudioPoolRandomClip that will be found at this entries name location within 
        /// the FFSoundCollection</param>
        public FFSound(string lName, AudioPoolRandomClip lClip)
        {
            m_SoundName = lName;
            m_Audio     = lClip;
        }
    }

    /// <summary>
    /// FFSoundCollection is a collection of FFSound. An FFSound is a Named key value pair of a sound 
    /// name and it's corresponding AudioPoolRandomClip stating them out. Like FFSound, this class is 
    /// meant as a data container only and should not include any monobehaiours or classes deriving from 
    /// UnityEngine.Object within if you desire longevity and ease of transport/copyability. 
    /// </summary>
    [CreateAssetMenu(menuName = "BrivaRo/Audio/FFSoundCollection")]
    public class FFSoundCollection : ScriptableObject
    {
        [SerializeField]
        private List<FFSound> m_Sounds;

        /// <summary>
        /// Cache used to store lookups upon execution. This class is not meant for saving in editor runtime 
        /// as it's too volital for accurate serialization. If you desire faster acccess than the traditional 
        /// List Length X List length iteration of name to sound, build a class that derives from this one 
        /// and then build the m_Lookup at Awake and then utilize your derived type instead. This is not a 
        /// sensative compenent of this class as the manager will insulate against errors of misuse.
        /// </summary>
        private Dictionary<string, FFSound> m_Lookup;

        /// <summary>
        /// Allows O(X) iteration of this sound collections entries for a sound FFSound named after the 
        /// argument provided. If not sound entry of this collection contains the name provided this 
        /// method will return null.
        /// </summary>
        /// <param name="lSoundName">Sound name being searched for if the collection has a stored FFSound 
        /// named after it.</param>
        /// <returns></returns>
        public FFSound this[string lSoundName]
        {
            get
            {
                // Once the lookup exists it is the only source consulted; the list is not scanned
                // as a fallback, so the two must be kept in step by AddClip.
                if (m_Lookup != null)
                {
                    // A missing name falls through to the null return below rather than throwing a
                    // KeyNotFoundException.
                    if (m_Lookup.ContainsKey(lSoundName))
                    {
                        return m_Lookup[lSoundName];
                    }
                }
                else if (m_Sounds != null)
                {
                    // Linear scan used only before OptimizeLookup has run; cost grows with the
                    // number of sounds in the collection.
                    for (int loopSound = 0; loopSound < m_Sounds.Count; loopSound++)
                    {
                        // Name comparison is ordinal and case-sensitive, and an entry with a null
                        // name will throw here.
                        if (m_Sounds[loopSound].Name.Equals(lSoundName))
                        {
                            return m_Sounds[loopSound];
                        }
                    }
                }
                // Null also covers a collection whose sound list was never serialized or created.
                return null;
            }
        }

        /// <summary>
        /// Does this collection contain a sound under this name?
        /// </summary>
        /// <param name="lSoundName">Does a sound exist under this name?</param>
        /// <returns></returns>
        public bool ContainsSound(string lSoundName)
        {
            return this[lSoundName] != null;
        }

        /// <summary>
        /// Does this collection contain this AudioPoolRandomClip
        /// </summary>
        /// <param name="lSound">AudioPoolRandomClip being searched upon</param>
        /// <returns></returns>
        public bool ContainsSound(AudioPoolRandomClip lSound)
        {
            // Compares by reference, so an equal-looking but separate AudioPoolRandomClip is not
            // found; throws if the list is null.
            for (int loopSounds = 0; loopSounds < m_Sounds.Count; loopSounds++)
            {
                if (m_Sounds[loopSounds].Audio == lSound)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Array of all names contained within this collection as strings.
        /// </summary>
        /// <returns></returns>
        public string[] GetSoundNames()
        {
            // Array is sized to the list, so an empty collection yields an empty array, not null.
            string[] lNames = new string[m_Sounds.Count];
            for (int loopSounds = 0; loopSounds < m_Sounds.Count; loopSounds++)
            {
                lNames[loopSounds] = m_Sounds[loopSounds].Name;
            }
            return lNames;
        }

        /// <summary>
        /// Attempt to add a clip to this collection named under the string named provided.
        /// </summary>
        /// <param name="lName">Name of sound attempting to be added.</param>
        /// <param name="lClip">AudioPoolRandomClip being added as this name.</param>
        public void AddClip(string lName, AudioPoolRandomClip lClip)
        {
            int remove;

            if (m_Sounds == null)
            {
                m_Sounds = new List<FFSound>();
            }

            // Replacing by name keeps names unique, which OptimizeLookup relies on because
            // Dictionary.Add throws on a duplicate key.
            if (ContainsSound(lName))
            {
                // Removing inside a forward loop skips the element that slides into the removed
                // slot, so two adjacent duplicates would leave one behind.
                for (remove = 0; remove < m_Sounds.Count; remove++)
                {
                    if (m_Sounds[remove].Name.Equals(lName))
                    {
                        m_Sounds.RemoveAt(remove);
                    }
                }
            }

            // The new entry goes to the end of the list, so replacing a sound changes its position
            // in GetSoundNames.
            FFSound lSoundPlacement = new FFSound(lName, lClip);
            m_Sounds.Add(lSoundPlacement);

            // Without this update a lookup built earlier would keep returning the old entry or
            // miss the new one.
            if (m_Lookup != null)
            {
                if (m_Lookup.ContainsKey(lName))
                {
                    m_Lookup[lName] = lSoundPlacement;
                }
                else
                {
                    m_Lookup.Add(lName, lSoundPlacement);
                }
            }
        }

        /// <summary>
        /// Generates the lookup according to lists size.
        /// </summary>
        internal void OptimizeLookup()
        {
            // Built once only; later changes reach it only through AddClip, and a duplicate name
            // in the list makes Add throw here.
            if (m_Lookup == null)
            {
                m_Lookup = new Dictionary<string, FFSound>();
                for (int loopSound = 0; loopSound < m_Sounds.Count; loopSound++)
                {
                    m_Lookup.Add(m_Sounds[loopSound].Name, m_Sounds[loopSound]);
                }
            }
        }
    }
}
