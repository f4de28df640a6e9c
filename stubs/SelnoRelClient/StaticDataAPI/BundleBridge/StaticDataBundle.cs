// Stand-in for the game-server client's bundle bridge: the copy of each static-data sector that ships with the client, read once from the data folder.
using System.Collections.Generic;
using SelnoRelClient.Server;
using SectorCopy = SelnoRelClient.StaticDataAPI.StaticDataCacheManager.StaticDataCacheManager.SectorCopy;

namespace SelnoRelClient.StaticDataAPI.BundleBridge
{
    public static class StaticDataBundle
    {
        static readonly Dictionary<string, SectorCopy> s_Bundled = new Dictionary<string, SectorCopy>();

        /// <summary>The shipped copy; null when the client ships none for that sector.</summary>
        public static SectorCopy Load(string sectorName)
        {
            SectorCopy copy;
            if (!s_Bundled.TryGetValue(sectorName, out copy))
            {
                Dictionary<string, object> document;
                string version;
                if (ServerData.TryRead(sectorName, out document, out version))
                {
                    copy = new SectorCopy { Version = version, Document = document };
                }
                s_Bundled[sectorName] = copy;
            }
            return copy;
        }

        internal static void ResetState()
        {
            s_Bundled.Clear();
        }
    }
}
