// Stand-in for the engine's ResourceRequest: a Resources.LoadAsync that finishes at the next frame.
using System;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        readonly string m_Path;
        readonly Type m_Type;
        bool m_Loaded;
        Object m_Asset;

        internal ResourceRequest(string path, Type type)
        {
            m_Path = path;
            m_Type = type;
        }

        /// <summary>The asset loaded; read before the request is done, it loads at once as in the engine.</summary>
        public Object asset
        {
            get
            {
                if (!m_Loaded)
                {
                    m_Loaded = true;
                    m_Asset = Resources.Load(m_Path, m_Type);
                }
                return m_Asset;
            }
        }

        internal void Finish()
        {
            Object loaded = asset;
            Complete();
        }
    }
}
