/*
 * Holds the runtime values of tutorial flags. Start fills a dictionary from the TutorialFlagData
 * entries and their default values. Until then FlagsLoaded is false, so readers can wait for it.
 * Only names present in the data can be set or read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrivaRo;
using UnityEngine;
using Debug =UnityEngine.Debug;

namespace FFTutorial
{
    public class TutorialFlagMgr : SingletonMonoBehaviour<TutorialFlagMgr>
    {
        [SerializeField]
        private TutorialFlagData m_FlagData;

        private Dictionary<string, bool> m_Flags;

        /// <summary>
        /// The dictionary is created in Start, so this stays false until that runs.
        /// </summary>
        public bool FlagsLoaded { get { return m_Flags != null; } }

        void Start()
        {
            m_Flags	=new Dictionary<string, bool>();

            // prepopulate default flags
            for(int i = 0; i < m_FlagData.Entries.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, so entry names in the flag data must be
                // unique.
                m_Flags.Add(m_FlagData.Entries[i].Name, m_FlagData.Entries[i].DefaultValue);
            }
        }

        public void SetFlag(string name, bool value)
        {
            // Only names from the flag data can be changed; an unknown name is logged, and no new
            // flag is added.
            if(m_Flags.ContainsKey(name))
            {
                m_Flags[name]   =value;
            }
            else
            {
                Debug.LogError("Error setting TutorialFlag: " + name, gameObject);
            }
        }

        public bool TryGetFlag(string name, out bool value)
        {
            return m_Flags.TryGetValue(name, out value);
        }

        /// <summary>
        /// Unlike TryGetFlag, an unknown name throws here instead of returning false.
        /// </summary>
        public bool GetFlag(string name)
        {
            bool retValue;
            if(m_Flags.TryGetValue(name, out retValue) == false)
            {
                throw new Exception("Failed to Get flag: " + name);
            }
            return retValue;
        }
    }
}
