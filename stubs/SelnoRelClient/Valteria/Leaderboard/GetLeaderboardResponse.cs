// Stand-in for the game-server client's competition leaderboard reply: the ranked bands and whether the player collected the reward.
using SelnoRelClient.Leaderboards.Ranked;

namespace SelnoRelClient.Valteria.Leaderboard
{
    public class GetLeaderboardResponse : GetRankedLeaderboardResponse
    {
        public bool HasBeenCollected;
    }
}
