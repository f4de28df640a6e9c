// Stand-in for the engine's AssetBundleCreateRequest: an AssetBundle.LoadFromFileAsync that finishes at the next frame.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string m_Path;
        bool m_Opened;
        AssetBundle m_Bundle;

        internal AssetBundleCreateRequest(string path)
        {
            m_Path = path;
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Opened)
                {
                    m_Opened = true;
                    m_Bundle = AssetBundle.LoadFromFile(m_Path);
                }
                return m_Bundle;
            }
        }

        internal void Finish()
        {
            AssetBundle opened = assetBundle;
            Complete();
        }
    }
}
