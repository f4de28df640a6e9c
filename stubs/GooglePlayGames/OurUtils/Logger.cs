// Stand-in for Google Play Games' Logger: the plugin's error log.
namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void e(string msg)
        {
            UnityEngine.Debug.LogError("[Play Games Plugin] ERROR: " + msg);
        }
    }
}
