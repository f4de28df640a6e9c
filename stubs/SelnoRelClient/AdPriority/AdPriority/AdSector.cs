// Stand-in for the game-server client's advert sector: a placement, its providers in priority order and its settings.
namespace SelnoRelClient.AdPriority.AdPriority
{
    public class AdSector
    {
        public string Name;
        public string[] _providers = new string[0];
        public AdSectorMetaData metaData;
    }
}
