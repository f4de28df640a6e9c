// Stand-in for the game-server client's static-data store: the latest copy of each sector fetched from the server, shared by every cache of that sector.
using System.Collections.Generic;

namespace SelnoRelClient.StaticDataAPI.StaticDataCacheManager
{
    public static class StaticDataCacheManager
    {
        public class SectorCopy
        {
            public string Version;
            public Dictionary<string, object> Document;
        }

        static readonly Dictionary<string, SectorCopy> s_Latest = new Dictionary<string, SectorCopy>();

        public static SectorCopy GetLatest(string sectorName)
        {
            SectorCopy copy;
            s_Latest.TryGetValue(sectorName, out copy);
            return copy;
        }

        public static void SetLatest(string sectorName, SectorCopy copy)
        {
            s_Latest[sectorName] = copy;
        }

        internal static void ResetState()
        {
            s_Latest.Clear();
        }
    }
}
