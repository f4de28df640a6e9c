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
        /// <summary>
        /// Which server the bundles were built for.
        /// </summary>
        public enum ServerType
        {
            Distribution,
        }

        public enum LoadedState
        {
            /// <summary>
            /// Not opened, nor waiting to be.
            /// </summary>
            Unloaded,
            /// <summary>
            /// A load from it is queued.
            /// </summary>
            Loading,
            Loaded,
        }

        private Dictionary<string, AssetBundle> m_LoadedBundles = new Dictionary<string, AssetBundle>();
        private Dictionary<string, string> m_DownloadErrors = new Dictionary<string, string>();
        private List<AssetBundleLoadOperation> m_Pending = new List<AssetBundleLoadOperation>();

        /// <summary>
        /// Where the bundles would be downloaded from; they are read from the data folder instead.
        /// </summary>
        public string OTAServerBaseUrl { get; set; }

        /// <summary>
        /// Off outside the editor: loads go through real bundles.
        /// </summary>
        public bool SimulateAssetBundleInEditor { get; set; }

        /// <summary>
        /// Nothing is downloaded: every server's bundles are the game's own, in the data folder.
        /// </summary>
        public void Initialize(ServerType lServerType, bool lLocalManifest)
        {
            Debug.Log("[AssetBundleManager] " + lServerType + " bundles are read from the data folder, not from " + OTAServerBaseUrl);
        }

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

        /// <summary>
        /// Loads every asset of the type from the bundle; null when there is no bundle to load
        /// from.
        /// </summary>
        public AssetBundleLoadAllAssetsOperationFull LoadAllAssetsAsync(string bundleName, Type type, int nPriority, Action<AssetBundleLoadedArgs> pCallback)
        {
            if (string.IsNullOrEmpty(bundleName))
            {
                return null;
            }
            AssetBundleLoadAllAssetsOperationFull lOperation = new AssetBundleLoadAllAssetsOperationFull(bundleName, type ?? typeof(UnityEngine.Object), nPriority, pCallback);
            m_Pending.Add(lOperation);
            return lOperation;
        }

        /// <summary>
        /// Drops the loads still waiting in the queue; their callbacks are never made.
        /// </summary>
        public void CancelAllInQueue(int nQueue)
        {
            m_Pending.RemoveAll(lOperation => lOperation.Queue == nQueue);
        }

        public LoadedState GetLoadedState(string bundleName)
        {
            AssetBundle lBundle;
            if (m_LoadedBundles.TryGetValue(bundleName, out lBundle) && lBundle != null)
            {
                return LoadedState.Loaded;
            }
            if (m_Pending.Exists(lOperation => lOperation.BundleName == bundleName))
            {
                return LoadedState.Loading;
            }
            return LoadedState.Unloaded;
        }

        /// <summary>
        /// Why the bundle could not be opened; null when it opened or was never asked for.
        /// </summary>
        public string GetDownloadError(string bundleName)
        {
            string lError;
            return m_DownloadErrors.TryGetValue(bundleName, out lError) ? lError : null;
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
                    m_DownloadErrors[bundleName] = "[AssetBundleManager] No bundle named " + bundleName;
                    Debug.LogError(m_DownloadErrors[bundleName]);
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
