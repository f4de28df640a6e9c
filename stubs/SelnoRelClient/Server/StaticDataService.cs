// Stand-in for the studio's game server: serves each static-data sector from data/<sector>.json, by version.
using System.Collections.Generic;
using SelnoRelClient.StaticDataAPI.StaticDataCacheManager;

namespace SelnoRelClient.Server
{
    internal static class StaticDataService
    {
        /// <summary>The sector's version, and its document unless the client already holds that version.</summary>
        public static GetSectorDocumentResponse GetSector(string sectorName, string knownVersion)
        {
            if (string.IsNullOrEmpty(sectorName))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "No sector named.");
            }
            Dictionary<string, object> document;
            string version;
            if (!ServerData.TryRead(sectorName, out document, out version))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "The server has no static data sector '" + sectorName + "'.");
            }
            GetSectorDocumentResponse response = new GetSectorDocumentResponse();
            response.SectorName = sectorName;
            response.Version = version;
            response.Document = version == knownVersion ? null : document;
            return response;
        }
    }
}
