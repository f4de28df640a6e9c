// Stand-in for the game-server client's ranked leaderboard reply: the bands, best first.
using SelnoRelClient;

namespace SelnoRelClient.Leaderboards.Ranked
{
    public class GetRankedLeaderboardResponse : SelnoRelResponse
    {
        public LeaderboardRank[] Ranks;
    }
}
