using System;
using System.Collections.Generic;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners
{
    /// <summary>
    /// The animation clips taken out of prefabs: for each, the prefab, the child whose Animation
    /// held it and the bundled asset that now holds it.
    /// </summary>
    [Serializable]
    public class AnimDatabase
    {
        [Serializable]
        public class Entry
        {
            public string m_ResourcePath;
            public string m_ObjectPath;
            public string m_ClipAssetPath;
        }

        public List<Entry> m_Entries = new List<Entry>();
    }
}
