// Stand-in for the engine's Score: one score reported to a leaderboard.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class Score : IScore
    {
        public Score(string leaderboardID, long value)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
        }

        public string leaderboardID { get; set; }

        public long value { get; set; }
    }
}
