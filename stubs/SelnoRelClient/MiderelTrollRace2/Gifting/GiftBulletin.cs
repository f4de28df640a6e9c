// Stand-in for the game-server client's gift bulletin: a gift for the player from the time it starts.
namespace SelnoRelClient.MiderelTrollRace2.Gifting
{
    public class GiftBulletin : SelnoRelClient.Bulletin.Core.Bulletin
    {
        public long GiftStart;
    }
}
