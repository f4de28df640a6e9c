// Stand-in for the engine's ISocialPlatform: a game service that signs in a user and keeps achievements and scores.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void LoadAchievements(Action<IAchievement[]> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }
}
