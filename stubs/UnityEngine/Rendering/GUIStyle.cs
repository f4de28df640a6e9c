// Stand-in for the engine's GUIStyle: the settings of an IMGUI style; nothing is drawn with it.
namespace UnityEngine
{
    public sealed class GUIStyle
    {
        GUIStyleState m_Normal = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            richText = other.richText;
            m_Normal.textColor = other.m_Normal.textColor;
            m_Normal.background = other.m_Normal.background;
        }

        public string name { get; set; }

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public bool wordWrap { get; set; }

        public bool richText { get; set; }

        public static implicit operator GUIStyle(string str)
        {
            // Makes a blank named style; Unity finds the style in the current skin.
            GUIStyle style = new GUIStyle();
            style.name = str;
            return style;
        }
    }
}
