// Stand-in for the game-server client's reply: the competitions with a score of the player's and no reward collected.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class CollectionQuickCheckResponse : SelnoRelResponse
    {
        public string[] CollectableIdentifiers;
    }
}
