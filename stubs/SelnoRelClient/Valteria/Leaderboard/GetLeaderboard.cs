// Stand-in for the game-server client's request for a competition's leaderboard.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class GetLeaderboard : SelnoRelRequest
    {
        public string CompetitionIdentifier;
    }
}
