using System;
using System.Collections.Generic;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners
{
    /// <summary>
    /// The meshes taken out of prefabs: for each, the prefab, the child that held it and the
    /// bundled asset that now holds it.
    /// </summary>
    [Serializable]
    public class MeshDatabase
    {
        [Serializable]
        public class Entry
        {
            public string m_ResourcePath;
            public string m_ObjectPath;
            public string m_MeshAssetPath;
        }

        public List<Entry> m_Entries = new List<Entry>();
    }
}
