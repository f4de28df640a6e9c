// Stand-in for the game-server client's static-data reply: the sector's version, and its document when the client's copy is older.
using System.Collections.Generic;

namespace SelnoRelClient.StaticDataAPI.StaticDataCacheManager
{
    public class GetSectorDocumentResponse : SelnoRelResponse
    {
        public string SectorName;
        public string Version;

        /// <summary>Null when the client already holds this version.</summary>
        public Dictionary<string, object> Document;
    }
}
