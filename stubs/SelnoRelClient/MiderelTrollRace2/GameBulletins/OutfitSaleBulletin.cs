// Stand-in for the game-server client's outfit sale bulletin: a sale on the outfits its tags name.
namespace SelnoRelClient.MiderelTrollRace2.GameBulletins
{
    public class OutfitSaleBulletin : SalesBulletin
    {
    }
}
