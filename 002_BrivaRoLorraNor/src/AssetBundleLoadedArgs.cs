using UnityEngine;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// Handed to the callback of a bundle load once it has finished.
    /// </summary>
    public class AssetBundleLoadedArgs
    {
        public string bundleName;
        public AssetBundle loadedBundle;
        public AssetBundleLoadOperation operation;
    }
}
