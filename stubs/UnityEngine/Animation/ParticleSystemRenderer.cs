// Stand-in for the engine's ParticleSystemRenderer: its render mode, and the materials of a Renderer; nothing is drawn.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        [SerializeField] ParticleSystemRenderMode m_RenderMode;

        public ParticleSystemRenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }
    }
}
