// Stand-in for Google Play Games' PlayGamesPlatform: the engine's local sign-in stand-in, made the active social platform by Activate.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform s_Instance;

        static PlayGamesPlatform()
        {
            Engine.OnReset += () => s_Instance = null;
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new PlayGamesPlatform();
                }
                return s_Instance;
            }
        }

        /// <summary>Makes this platform the one the engine's Social API talks to.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            SignOutUser();
        }
    }
}
