// Stand-in for the engine's immediate-mode GUI: nothing is drawn or clicked, so controls return the value they were given.
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static bool s_Enabled = true;

        static GUI()
        {
            Engine.OnReset += Reset;
        }

        static void Reset()
        {
            s_Enabled = true;
        }

        public static bool enabled
        {
            get { return s_Enabled; }
            set { s_Enabled = value; }
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return value;
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }

        /// <summary>The window is not shown, so its function is not called and it keeps its rectangle.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            return clientRect;
        }

        public static void DragWindow()
        {
        }

        public static void DragWindow(Rect position)
        {
        }
    }
}
