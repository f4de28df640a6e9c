using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// A load of one asset from a bundle, finished by the manager's Update.
    /// </summary>
    public class AssetBundleLoadOperation
    {
        public string BundleName { get; private set; }
        public string AssetName { get; private set; }
        public Type AssetType { get; private set; }
        public int Queue { get; private set; }

        protected Object m_Asset;
        /// <summary>
        /// What the load found, once done: empty when the bundle or the asset is missing.
        /// </summary>
        public Object[] loadedAssets = new Object[0];
        private bool m_Done;
        private Action<AssetBundleLoadedArgs> m_Callback;

        public AssetBundleLoadOperation(string lBundleName, string lAssetName, Type lType, int lQueue, Action<AssetBundleLoadedArgs> lCallback)
        {
            BundleName = lBundleName;
            AssetName = lAssetName;
            AssetType = lType ?? typeof(Object);
            Queue = lQueue;
            m_Callback = lCallback;
        }

        public bool IsDone()
        {
            return m_Done;
        }

        public T GetAsset<T>() where T : Object
        {
            return m_Asset as T;
        }

        /// <summary>
        /// Why the load found nothing, once done; null when it found what it was asked for.
        /// </summary>
        public string Error { get; protected set; }

        /// <summary>
        /// Loads from the bundle, marks the operation done, then calls back.
        /// </summary>
        internal virtual void Finish(AssetBundle lBundle)
        {
            if (lBundle == null)
            {
                Error = "No bundle named " + BundleName;
            }
            else
            {
                m_Asset = lBundle.LoadAsset(AssetName, AssetType);
                if (m_Asset != null)
                {
                    loadedAssets = new Object[] { m_Asset };
                }
                else
                {
                    Error = "No " + AssetType.Name + " named " + AssetName + " in bundle " + BundleName;
                }
            }
            Complete(lBundle);
        }

        /// <summary>
        /// Marks the operation done and calls back.
        /// </summary>
        protected void Complete(AssetBundle lBundle)
        {
            m_Done = true;
            if (m_Callback != null)
            {
                m_Callback(new AssetBundleLoadedArgs { bundleName = BundleName, loadedBundle = lBundle, operation = this });
            }
        }
    }
}
