// Stand-in for the game-server client's check of which competitions have a reward waiting.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class CollectionQuickCheck : SelnoRelRequest
    {
        public string[] CompetitionIdentifiers;
    }
}
