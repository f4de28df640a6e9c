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

        /// <summary>
        /// The load has finished, found or not.
        /// </summary>
        public bool IsLoaded
        {
            get { return operation != null && operation.IsDone(); }
        }

        /// <summary>
        /// The bundle opened and the load found what it was asked for.
        /// </summary>
        public bool IsSuccess
        {
            get { return IsLoaded && loadedBundle != null && operation.Error == null; }
        }

        public string Error
        {
            get { return operation != null ? operation.Error : null; }
        }
    }
}
