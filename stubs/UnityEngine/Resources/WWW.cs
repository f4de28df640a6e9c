// Stand-in for the engine's WWW: there is no network, so every request fails at the next frame with no data.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        bool m_Done;

        public WWW(string url)
        {
            m_Url = url;
            LoadQueue.Add(() => m_Done = true);
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public float progress
        {
            get { return m_Done ? 1f : 0f; }
        }

        public string error
        {
            get { return m_Done ? "Cannot resolve destination host" : null; }
        }

        public string text
        {
            get { return ""; }
        }

        public byte[] bytes
        {
            get { return new byte[0]; }
        }

        /// <summary>A new blank 1x1 texture each time, as the engine makes a new one each time.</summary>
        public Texture2D texture
        {
            get { return new Texture2D(1, 1); }
        }

        public Texture2D textureNonReadable
        {
            get { return texture; }
        }

        public override bool keepWaiting
        {
            get { return !m_Done; }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
        }

        public void Dispose()
        {
        }
    }
}
