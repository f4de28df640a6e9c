// Stand-in for the engine's Screen: a size from UNITY_SCREEN ("1280x720" when unset) or SetResolution, and plain settings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Screen
    {
        private const int kDefaultWidth = 1280;
        private const int kDefaultHeight = 720;

        private static int s_Width = -1;
        private static int s_Height = -1;
        private static ScreenOrientation s_Orientation = ScreenOrientation.Unknown;

        public static float dpi = 320f;

        public static int sleepTimeout = SleepTimeout.SystemSetting;

        public static bool fullScreen = true;

        public static bool autorotateToPortrait = true;

        public static bool autorotateToPortraitUpsideDown = true;

        public static bool autorotateToLandscapeLeft = true;

        public static bool autorotateToLandscapeRight = true;

        public static int width
        {
            get { return s_Width >= 0 ? s_Width : ReadSize(true); }
        }

        public static int height
        {
            get { return s_Height >= 0 ? s_Height : ReadSize(false); }
        }

        // Follows the screen's shape until the game sets it.
        public static ScreenOrientation orientation
        {
            get
            {
                if (s_Orientation == ScreenOrientation.Unknown || s_Orientation == ScreenOrientation.AutoRotation)
                {
                    return width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
                }
                return s_Orientation;
            }
            set { s_Orientation = value; }
        }

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        public static Resolution currentResolution
        {
            get
            {
                Resolution resolution = new Resolution();
                resolution.width = width;
                resolution.height = height;
                // Fixed at 60 Hz here, whatever was asked; Unity reports the display's rate.
                resolution.refreshRate = 60;
                return resolution;
            }
        }

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { currentResolution }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // Applied at once, and the refresh rate is ignored; Unity switches resolution only
            // after the current frame ends.
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        private static int ReadSize(bool wantWidth)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_SCREEN");
            string[] parts = string.IsNullOrEmpty(setting) ? new string[0] : setting.ToLowerInvariant().Split('x');
            int parsedWidth;
            int parsedHeight;
            if (parts.Length == 2
                && int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedWidth)
                && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedHeight)
                && parsedWidth > 0 && parsedHeight > 0)
            {
                return wantWidth ? parsedWidth : parsedHeight;
            }
            return wantWidth ? kDefaultWidth : kDefaultHeight;
        }
    }
}
