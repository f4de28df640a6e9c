using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// A load of every asset of a type from a bundle, finished by the manager's Update.
    /// </summary>
    public class AssetBundleLoadAllAssetsOperationFull : AssetBundleLoadOperation
    {
        public AssetBundleLoadAllAssetsOperationFull(string lBundleName, Type lType, int lQueue, Action<AssetBundleLoadedArgs> lCallback)
            : base(lBundleName, null, lType, lQueue, lCallback)
        {
        }

        /// <summary>
        /// The loaded assets that are of type T, in the bundle's order.
        /// </summary>
        public T[] GetAssets<T>() where T : Object
        {
            List<T> lAssets = new List<T>();
            for (int i = 0; i < loadedAssets.Length; i++)
            {
                T lAsset = loadedAssets[i] as T;
                if (lAsset != null)
                {
                    lAssets.Add(lAsset);
                }
            }
            return lAssets.ToArray();
        }

        internal override void Finish(AssetBundle lBundle)
        {
            if (lBundle == null)
            {
                Error = "No bundle named " + BundleName;
            }
            else
            {
                loadedAssets = lBundle.LoadAllAssets(AssetType);
                m_Asset = loadedAssets.Length > 0 ? loadedAssets[0] : null;
            }
            Complete(lBundle);
        }
    }
}
