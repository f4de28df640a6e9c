// Stand-in for the engine's GUIStyleState: the text colour and background of one IMGUI style state.
namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }
}
