// Stand-in for the engine's QualitySettings: the engine's six levels and plain settings; nothing is rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static readonly string[] s_Names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        private static int s_Level = 2;

        public static float lodBias = 1f;

        public static int maximumLODLevel;

        public static float shadowDistance = 40f;

        public static int shadowCascades = 1;

        public static int antiAliasing;

        public static int vSyncCount;

        public static int pixelLightCount = 1;

        public static int masterTextureLimit;

        public static bool softParticles;

        public static int particleRaycastBudget = 256;

        public static string[] names
        {
            get { return (string[])s_Names.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index < 0)
            {
                index = 0;
            }
            if (index >= s_Names.Length)
            {
                index = s_Names.Length - 1;
            }
            s_Level = index;
        }
    }
}
