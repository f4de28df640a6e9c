using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule
{
    /// <summary>
    /// The index file of a bundle: where each separated resource lies in the bundle. The entries
    /// are stored as a list and looked up through a map by resource path.
    /// </summary>
    [Serializable]
    public class BundleIndex : ISerializationCallbackReceiver
    {
        [Serializable]
        public class AssetEntry
        {
            public string m_BundlePath;
            public string m_ResourcePath;
        }

        [SerializeField]
        private List<AssetEntry> m_Entries = new List<AssetEntry>();

        public Dictionary<string, AssetEntry> ResourceBundlePathMap = new Dictionary<string, AssetEntry>();

        public void OnBeforeSerialize()
        {
            m_Entries = new List<AssetEntry>(ResourceBundlePathMap.Values);
        }

        public void OnAfterDeserialize()
        {
            ResourceBundlePathMap = new Dictionary<string, AssetEntry>();
            for (int q = 0; q < m_Entries.Count; q++)
            {
                ResourceBundlePathMap[m_Entries[q].m_ResourcePath] = m_Entries[q];
            }
        }
    }
}
