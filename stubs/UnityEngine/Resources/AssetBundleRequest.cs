// Stand-in for the engine's AssetBundleRequest: an AssetBundle.LoadAssetAsync that finishes at the next frame.
using System;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        readonly Func<Object[]> m_Load;
        Object[] m_Assets;

        internal AssetBundleRequest(Func<Object[]> load)
        {
            m_Load = load;
        }

        public Object asset
        {
            get { return allAssets.Length > 0 ? allAssets[0] : null; }
        }

        public Object[] allAssets
        {
            get
            {
                if (m_Assets == null)
                {
                    m_Assets = m_Load();
                }
                return m_Assets;
            }
        }

        internal void Finish()
        {
            Object[] loaded = allAssets;
            Complete();
        }
    }
}
