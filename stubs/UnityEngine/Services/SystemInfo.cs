// Stand-in for the engine's SystemInfo: a fixed mid-range device; memory from UNITY_MEMORY_MB (3000 when unset).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "StandIn Device"; }
        }

        public static string deviceName
        {
            get { return "StandIn"; }
        }

        public static string deviceUniqueIdentifier
        {
            // The same identifier on every run, unlike Unity's value for the actual device.
            get { return "5f2b1c0e9a7d4e3f8b6a1c2d3e4f5a6b"; }
        }

        public static string operatingSystem
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return "Android OS 9 / API-28";
                    case RuntimePlatform.IPhonePlayer:
                        return "iOS 12.4";
                    default:
                        return Environment.OSVersion.VersionString;
                }
            }
        }

        public static int processorCount
        {
            get { return 8; }
        }

        public static string processorType
        {
            get { return "ARM64 FP ASIMD AES"; }
        }

        public static int processorFrequency
        {
            get { return 2000; }
        }

        public static int systemMemorySize
        {
            get
            {
                int megabytes;
                string setting = Environment.GetEnvironmentVariable("UNITY_MEMORY_MB");
                return int.TryParse(setting, NumberStyles.Integer, CultureInfo.InvariantCulture, out megabytes) ? megabytes : 3000;
            }
        }

        public static int graphicsMemorySize
        {
            get { return 1024; }
        }

        public static string graphicsDeviceName
        {
            get { return "Adreno (TM) 540"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "Qualcomm"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "OpenGL ES 3.2"; }
        }

        public static int graphicsShaderLevel
        {
            get { return 45; }
        }

        public static int maxTextureSize
        {
            get { return 8192; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }

        public static bool supportsRenderTextures
        {
            get { return true; }
        }

        public static bool supportsShadows
        {
            get { return true; }
        }

        public static bool supportsAccelerometer
        {
            get { return true; }
        }

        public static bool supportsGyroscope
        {
            get { return false; }
        }

        public static bool supportsVibration
        {
            get { return true; }
        }
    }
}
