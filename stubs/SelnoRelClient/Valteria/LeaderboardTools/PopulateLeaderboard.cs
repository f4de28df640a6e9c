// Stand-in for the game-server client's debug tool: fills a competition's leaderboard with made-up players.
namespace SelnoRelClient.Valteria.LeaderboardTools
{
    public class PopulateLeaderboard : SelnoRelRequest
    {
        public string CompetitionIdentifier;
        public long MinScore;
        public long MaxScore;
    }
}
