// Stand-in for the game-server client's reward collection reply: the band the player's score reached.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class CollectRewardResponse : SelnoRelResponse
    {
        public string CompetitionIdentifier;
        public int RankIndex;
    }
}
