// Stand-in for the engine's AudioListener: the global volume and pause that sources obey.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1f;
        static bool s_Pause;

        static AudioListener()
        {
            Engine.OnReset += () =>
            {
                s_Volume = 1f;
                s_Pause = false;
            };
        }

        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = value; }
        }

        public static bool pause
        {
            get { return s_Pause; }
            set { s_Pause = value; }
        }
    }
}
