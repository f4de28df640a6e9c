// Stand-in for the engine's Application: a playing player whose platform, language, network and paths come from settings.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        [ThreadStatic]
        private static bool s_InLogCallback;

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static bool quitRequested;

        public static int targetFrameRate = -1;

        public static bool runInBackground;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isFocused
        {
            // Always true in this stub; in Unity it follows whether the player has focus.
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get
            {
                RuntimePlatform current = platform;
                return current == RuntimePlatform.Android || current == RuntimePlatform.IPhonePlayer;
            }
        }

        // UNITY_PLATFORM names a RuntimePlatform; Android when unset.
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform value;
                string name = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return Enum.TryParse(name, true, out value) ? value : RuntimePlatform.Android;
            }
        }

        // UNITY_LANGUAGE names a SystemLanguage; English when unset.
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage value;
                string name = Environment.GetEnvironmentVariable("UNITY_LANGUAGE");
                return Enum.TryParse(name, true, out value) ? value : SystemLanguage.English;
            }
        }

        // UNITY_OFFLINE=1 takes the device off the network.
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static string persistentDataPath
        {
            get { return MakeFolder("persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return MakeFolder("cache"); }
        }

        public static string dataPath
        {
            get { return Combine(RootPath, "Data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Combine(dataPath, "StreamingAssets"); }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string unityVersion
        {
            get { return "2018.4.36f1"; }
        }

        public static string identifier
        {
            get { return "com.DefaultCompany.Game"; }
        }

        public static string productName
        {
            get { return "Game"; }
        }

        public static string companyName
        {
            get { return "DefaultCompany"; }
        }

        // UNITY_DATA_PATH holds the player's folders; a folder under the system temp folder when unset.
        private static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Path.GetTempPath(), "UnityStandIn");
                }
                return Path.GetFullPath(root).Replace('\\', '/').TrimEnd('/');
            }
        }

        public static void OpenURL(string url)
        {
            // Unity opens the URL; this stub only writes it to the console.
            Console.WriteLine("[Application] OpenURL " + url);
        }

        public static void Quit()
        {
            Quit(0);
        }

        public static void Quit(int exitCode)
        {
            // Unlike Unity, the exit code is ignored and the process keeps running; only
            // quitRequested is set.
            quitRequested = true;
            PlayerPrefs.Save();
        }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            if (s_InLogCallback)
            {
                return;
            }
            s_InLogCallback = true;
            try
            {
                logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("[Exception] in a log callback: " + exception);
            }
            finally
            {
                s_InLogCallback = false;
            }
        }

        private static string Combine(string folder, string name)
        {
            return folder + "/" + name;
        }

        private static string MakeFolder(string name)
        {
            string path = Combine(RootPath, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
