using System;
using BrivaRo.TalnoDex;
using UnityEngine;

namespace BrivaRo.LorraNor
{
    /// <summary>
    /// Loads resource paths out of one bundle through the AssetBundleManager, in the given queue.
    /// </summary>
    public class AssetBundleResourceAdapter : IResourceAdapter
    {
        private string m_BundleName;
        private int m_Queue;

        public AssetBundleResourceAdapter(string lBundleName, int lQueue)
        {
            m_BundleName = lBundleName;
            m_Queue = lQueue;
        }

        public UnityEngine.Object Load(string lResourcePath, Type lType)
        {
            // Loads from the same bundle as LoadAsync, but blocks until the asset is ready and
            // ignores the queue.
            return AssetBundleManager.Instance.LoadAssetSync(m_BundleName, lResourcePath, lType);
        }

        public IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType)
        {
            // Every async request goes into the queue fixed at construction, and no completion
            // callback is passed.
            return new Request(AssetBundleManager.Instance.LoadAssetAsync(m_BundleName, lResourcePath, lType, m_Queue, null));
        }

        private class Request : IResourceAdapterRequest
        {
            private AssetBundleLoadOperation m_Operation;

            public Request(AssetBundleLoadOperation lOperation)
            {
                m_Operation = lOperation;
            }

            public UnityEngine.Object Asset
            {
                // Reads the asset from the operation as a plain UnityEngine.Object; callers cast
                // it to the type they asked for.
                get { return m_Operation.GetAsset<UnityEngine.Object>(); }
            }

            public bool AllowSceneActivation { get; set; }

            public bool IsDone()
            {
                return m_Operation.IsDone();
            }

            public int Priority { get; set; }

            public float Progress()
            {
                // Only 0 or 1: the operation's partial progress is not read, so a progress bar
                // jumps straight to full when the load finishes.
                return m_Operation.IsDone() ? 1f : 0f;
            }
        }
    }
}
