using System.Collections.Generic;
using BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners;
using UnityEngine;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule
{
    /// <summary>
    /// What the separator took out of a bundle's resources: the resource files it knows, the
    /// separated asset paths to load from the bundle, and the data the combiners put back.
    /// </summary>
    public class AssetSeparatorDatabase : ScriptableObject
    {
        public List<ResourceFile> m_ResourceFiles = new List<ResourceFile>();
        public MeshDatabase m_MeshDatabase = new MeshDatabase();
        public AnimDatabase m_AnimDatabase = new AnimDatabase();
        public string m_BundleIndexPath;
        public List<string> m_BundledAssetList = new List<string>();
    }
}
