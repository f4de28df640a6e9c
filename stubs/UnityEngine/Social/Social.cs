// Stand-in for the engine's Social API: forwards each call to the active social platform (the local stand-in unless one is activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        static Social()
        {
            Engine.OnReset += () => s_Active = null;
        }

        public static ISocialPlatform Active
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new Local();
                }
                return s_Active;
            }
            set { s_Active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            Active.LoadAchievements(callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
