// Stand-in for the game-server client's daily event bulletin.
namespace SelnoRelClient.MiderelTrollRace2.DailyEventBulletins
{
    public class DailyEventBulletin : SelnoRelClient.Bulletin.Core.Bulletin
    {
    }
}
