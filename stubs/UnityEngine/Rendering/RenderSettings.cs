// Stand-in for the engine's RenderSettings: the scene's fog, ambient and skybox settings, kept to read back.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static bool s_Fog;
        static Color s_FogColor;
        static FogMode s_FogMode;
        static float s_FogDensity;
        static float s_FogStartDistance;
        static float s_FogEndDistance;
        static Color s_AmbientLight;
        static Material s_Skybox;

        static RenderSettings()
        {
            Reset();
            // Values return to these defaults on each engine reset; in Unity they belong to the
            // scene and change when another scene loads.
            Engine.OnReset += Reset;
        }

        static void Reset()
        {
            s_Fog = false;
            s_FogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            s_FogMode = FogMode.ExponentialSquared;
            s_FogDensity = 0.01f;
            s_FogStartDistance = 0f;
            s_FogEndDistance = 300f;
            s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            s_Skybox = null;
        }

        public static bool fog
        {
            get { return s_Fog; }
            set { s_Fog = value; }
        }

        public static Color fogColor
        {
            get { return s_FogColor; }
            set { s_FogColor = value; }
        }

        public static FogMode fogMode
        {
            get { return s_FogMode; }
            set { s_FogMode = value; }
        }

        public static float fogDensity
        {
            get { return s_FogDensity; }
            set { s_FogDensity = value; }
        }

        public static float fogStartDistance
        {
            get { return s_FogStartDistance; }
            set { s_FogStartDistance = value; }
        }

        public static float fogEndDistance
        {
            get { return s_FogEndDistance; }
            set { s_FogEndDistance = value; }
        }

        public static Color ambientLight
        {
            get { return s_AmbientLight; }
            set { s_AmbientLight = value; }
        }

        public static Material skybox
        {
            get { return s_Skybox; }
            set { s_Skybox = value; }
        }
    }
}
