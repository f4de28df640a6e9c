// Stand-in for the engine's IScore: one score on a leaderboard.
namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string leaderboardID { get; }

        long value { get; }
    }
}
