// Stand-in for the game-server client's static-data request: a sector's document, unless the client holds its current version.
namespace SelnoRelClient.StaticDataAPI.StaticDataCacheManager
{
    public class GetSectorDocument : SelnoRelRequest
    {
        public string SectorName;
        public string KnownVersion;
    }
}
