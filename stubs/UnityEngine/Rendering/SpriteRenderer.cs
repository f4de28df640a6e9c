// Stand-in for the engine's SpriteRenderer: a tint colour; no sprite is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
