using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// Loads assets out of bundles by bundle and asset name. Bundles are opened once and kept;
    /// asynchronous loads finish in a later Update, in queue order.
    /// </summary>
    public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
    {
        private Dictionary<string, AssetBundle> m_LoadedBundles = new Dictionary<string, AssetBundle>();
        private List<AssetBundleLoadOperation> m_Pending = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// Null when there is no bundle to load from; the callback is then the caller's to make.
        /// </summary>
        public AssetBundleLoadOperation LoadAssetAsync(string bundleName, string assetName, Type type, int nPriority, Action<AssetBundleLoadedArgs> pCallback)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                return null;
            }
            AssetBundleLoadOperation lOperation = new AssetBundleLoadOperation(bundleName, assetName, type, nPriority, pCallback);
            m_Pending.Add(lOperation);
            return lOperation;
        }

        public UnityEngine.Object LoadAssetSync(string bundleName, string assetName, Type type)
        {
            AssetBundle lBundle = GetBundle(bundleName);
            return lBundle != null ? lBundle.LoadAsset(assetName, type ?? typeof(UnityEngine.Object)) : null;
        }

        private AssetBundle GetBundle(string bundleName)
        {
            AssetBundle lBundle;
            if (!m_LoadedBundles.TryGetValue(bundleName, out lBundle))
            {
                lBundle = AssetBundle.LoadFromFile(bundleName);
                if (lBundle == null)
                {
                    Debug.LogError("[AssetBundleManager] No bundle named " + bundleName);
                }
                m_LoadedBundles[bundleName] = lBundle;
            }
            return lBundle;
        }

        private void Update()
        {
            if (m_Pending.Count == 0)
            {
                return;
            }
            List<AssetBundleLoadOperation> lReady = new List<AssetBundleLoadOperation>(m_Pending);
            m_Pending.Clear();
            lReady.Sort((a, b) => a.Queue.CompareTo(b.Queue));
            for (int i = 0; i < lReady.Count; i++)
            {
                lReady[i].Finish(GetBundle(lReady[i].BundleName));
            }
        }
    }
}
