// Stand-in for the engine's BoxCollider2D: a touch area that can be switched on and off; no 2D physics.
namespace UnityEngine
{
    public class BoxCollider2D : Behaviour
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] Vector2 m_Offset;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Vector2 offset
        {
            get { return m_Offset; }
            set { m_Offset = value; }
        }
    }
}
