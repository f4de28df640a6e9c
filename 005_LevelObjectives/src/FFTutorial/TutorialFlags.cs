/*
 * Defines the tutorial flag asset, a list of named flags with their default values, and the
 * attribute that marks string fields as holding flag names.
 */
using System;
using UnityEngine;

namespace FFTutorial
{
    public class TutorialFlagAttribute : PropertyAttribute
    {

    }

    /// <summary>
    /// Assets of this type are created from the "Tutorials/Tutorial Flag Data" entry of the asset
    /// create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Tutorials/Tutorial Flag Data")]
    public class TutorialFlagData : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string Name;
            public bool DefaultValue;
        }

        public Entry[] Entries;
    }
}
