// Stand-in for the game-server client's request to collect a competition's reward.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class CollectReward : SelnoRelRequest
    {
        public string CompetitionIdentifier;
    }
}
