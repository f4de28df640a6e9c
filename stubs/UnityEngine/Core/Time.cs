// Stand-in for the engine's Time: advanced by the frame loop one fixed step a frame, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return s_UnscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return s_Time; }
        }

        public static float fixedTime
        {
            get { return s_FixedTime; }
        }

        public static float fixedUnscaledTime
        {
            get { return s_UnscaledTime; }
        }

        /// <summary>
        /// Returns the raw frame delta here, while Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime
        {
            get { return s_DeltaTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        /// <summary>
        /// Only stored here, while Unity uses it to fix each frame's step.
        /// </summary>
        public static int captureFramerate { get; set; }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }
}
