// Stand-in for the engine's GUILayoutOption: a size request for an IMGUI layout element.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly float m_Value;

        internal GUILayoutOption(string kind, float value)
        {
            m_Kind = kind;
            m_Value = value;
        }
    }
}
