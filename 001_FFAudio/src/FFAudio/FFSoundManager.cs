using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace FFAudio
{
    /// <summary>
    /// This is a default implmentation and type definition for the FFSoundManager class. To understand 
    /// this class we look first at FFSoundCollection and then FFSound which is a type containted within 
    /// the Collection. Both instances of FFSoundCollection are collections of FFSound. FFSound is a 
    /// paired key value of a string key to an AudioPoolRandomClip ("sound").
    /// </summary>

    [ExecuteInEditMode]
    public class FFSoundManager : SingletonMonoBehaviour<FFSoundManager>
    {
        /// <summary>
        /// <para>These are the audio pools that are easily and readily accessible by 
        /// any class that inherits from this one. Keep in mind that all classes that 
        /// inherit from this class share a Singleton meaning that they will all share 
        /// sound pools that are available. All audio pools are singletons by default 
        /// meaning that only one can exist and be named under the given string.</para>
        /// </summary>
        [FormerlySerializedAs("m_AudioPools")]
        [SerializeField]
        private List<FFSoundCollection> m_Collections;

        /// <summary>
        /// Only checked by FFSoundMarker.Play; calling Play on the manager directly ignores this
        /// flag.
        /// </summary>
        public bool SoundsOn { get; set; }

        /// <summary>
        /// Creates and optimized lookup within all sounds contained by this manager
        /// </summary>
        public override void Awake()
        {
            // Base singleton setup runs first so Instance is assigned before any lookups are
            // built.
            base.Awake();
            SoundsOn = true;

            if (m_Collections != null)
            {
                for (int loopCollection = 0; loopCollection < m_Collections.Count; loopCollection++)
                {
                    // A null entry in the serialized list would throw here and stop the rest from
                    // being optimized.
                    m_Collections[loopCollection].OptimizeLookup();
                }
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Utilize this method to attempt to play a sound out of a registered collection into the the 
        /// provided AudioSource should one be provided. If no AudioSource is provided the method will 
        /// automatically locate unused ones to play the sound on. If no AudioSource is found to be
        /// unused it will return null.
        /// </summary>
        /// <param name="lCollectionName">Collection to search for a sound within</param>
        /// <param name="lSoundName">Sound to attempt to play.</param>
        /// <param name="lSource">(Optional) AudioSource to utilize if desired to be played on.</param>
        /// <returns></returns>
        public AudioSource Play(string lCollectionName, string lSoundName, AudioSource lSource = null)
        {
            // On any failure the caller's own source (possibly null) comes back, so a non-null
            // return does not prove a sound played.
            AudioSource lReturn = lSource;
            if (string.IsNullOrEmpty(lCollectionName) == false && string.IsNullOrEmpty(lSoundName) == false)
            {
                FFSoundCollection lCollection = GetCollection(lCollectionName);
                if (lCollection == null)
                {
                    Debug.LogError(string.Format("Unable to locate sound collection with name '{0}'", lCollectionName));
                }
                else
                {
                    FFSound lSoundEntry = lCollection[lSoundName];
                    if (lSoundEntry == null)
                    {
                        Debug.LogError(string.Format("Collection '{0}' does not contain sound entry with name '{1}'", lCollectionName, lSoundName));
                    }
                    else
                    {
                        // Throws if the entry has no AudioPoolRandomClip assigned; the result may
                        // be null when no pooled source is free.
                        lReturn = lSoundEntry.Audio.PlayClip(lSource);
                    }
                }
            }
            return lReturn;
        }

        /// <summary>
        /// Allows a collection of FFSoundClips to be accessed by name. If the collection is 
        /// not found then this will return null. In short this method allows you to fetch 
        /// locally stored FFSoundCollections.
        /// </summary>
        /// <param name="lCollectionName">Collection name being accessed</param>
        /// <returns></returns>
        public FFSoundCollection GetCollection(string lCollectionName)
        {
            if (!string.IsNullOrEmpty(lCollectionName))
            {
                // Throws if the collection list was never serialized; matching uses the asset's
                // object name, ordinal and case-sensitive.
                for (int loopPool = 0; loopPool < m_Collections.Count; loopPool++)
                {
                    // First match wins, so if two assets share a name the later one cannot be
                    // reached by name.
                    if (m_Collections[loopPool].name.Equals(lCollectionName))
                    {
                        return m_Collections[loopPool];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// <para>Returns an FFSound object by traveling down the path beginning with
        /// the collection name provided then if found the SoundName. Not all collections
        /// have sounds that are playable in this manner which is why it is advised to use
        /// the *.Play() method when you want to play a collection. If neither the sound 
        /// collection nor the sound name is found this method will return null.</para>
        /// </summary>
        /// <param name="lCollectionName">Sound collection name as a string</param>
        /// <param name="lSoundName">Sound name as a string</param>
        /// <returns></returns>
        public FFSound GetSound(string lCollectionName, string lSoundName)
        {
            if (string.IsNullOrEmpty(lCollectionName) || string.IsNullOrEmpty(lSoundName))
            {
                // Unlike Play, empty names are reported as an error instead of being silently
                // ignored.
                Debug.LogError("Collection or sound name provided was null or empty.");
                return null;
            }
            
            FFSoundCollection lCollection = GetCollection(lCollectionName);
            if (lCollection != null)
            {
                // May still return null when the collection exists but lacks the sound; no error
                // is logged for that case.
                return lCollection[lSoundName];
            }
            else
            {
                Debug.LogError("Failed to locate collection: " + lCollectionName);
            }

            return null;
        }

        /// <summary>
        /// Method to determine if a Collection is registered within this manager by the string provided.
        /// </summary>
        /// <param name="lCollectionName"></param>
        /// <returns></returns>
        public bool IsCollectionRegistered(string lCollectionName)
        {
            return GetCollection(lCollectionName) != null;
        }

        /// <summary>
        /// Method to determine if a Collection is registered within this manager.
        /// </summary>
        /// <param name="lCollection"></param>
        /// <returns></returns>
        public bool IscollectionRegistered(FFSoundCollection lCollection)
        {
            if (lCollection == null)
            {
                return false;
            }

            // Reference comparison, unlike the name-based overload above.
            for (int loopCollection = 0; loopCollection < m_Collections.Count; loopCollection++)
            {
                if (m_Collections[loopCollection] == lCollection)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This method allows you to add a sound collection to the manager.
        /// </summary>
        /// <param name="lCollection">FFSoundCollection(aka sound collection) being added.</param>
        public void AddCollection(FFSoundCollection lCollection)
        {
            if (lCollection != null)
            {
                // Registering a collection replaces any existing one with the same asset name,
                // keeping names unique for GetCollection.
                FFSoundCollection lRemove = GetCollection(lCollection.name);
                if (lRemove != null)
                {
                    m_Collections.Remove(lRemove);
                }

                m_Collections.Add(lCollection);
                // Builds the lookup now, since Awake has already run for collections present at
                // startup.
                lCollection.OptimizeLookup();
            }
        }

        /// <summary>
        /// Removes a collection by the provided instance object if it is contained with this 
        /// manager.
        /// </summary>
        /// <param name="lCollection">Collection being removed</param>
        public void RemoveCollection(FFSoundCollection lCollection)
        {
            if (lCollection != null)
            {
                RemoveCollection(lCollection.name);
            }
        }

        /// <summary>
        /// Removes a collection by the provided instance object if it is contained with this 
        /// manager. Removing a collection will release any hold on asset memory and allow it to be garbage collected.
        /// </summary>
        /// <param name="lCollectionName">Collection being removed</param>
        public void RemoveCollection(string lCollectionName)
        {
            FFSoundCollection lRemove = GetCollection(lCollectionName);
            if (lRemove != null)
            {
                // Removes only the first collection matching the name.
                m_Collections.Remove(lRemove);
            }
        }
    }
}
