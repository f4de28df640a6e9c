// Stand-in for the studio's game server: the advert priority lists of data/AdPriority.json, each with a version worked out from its content.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SelnoRelClient.AdPriority.AdPriority;
using SelnoRelClient.MiniJSON;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient.Server
{
    internal static class AdPriorityService
    {
        const string kFile = "AdPriority";

        public static GetAdPriorityResponse GetAdPriority(string listName)
        {
            Dictionary<string, object> lists;
            string fileVersion;
            object listObject;
            if (string.IsNullOrEmpty(listName) || !ServerData.TryRead(kFile, out lists, out fileVersion) || !lists.TryGetValue(listName, out listObject))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "The server has no advert priority list '" + listName + "'.");
            }
            Dictionary<string, object> list = (Dictionary<string, object>)listObject;
            GetAdPriorityResponse response = new GetAdPriorityResponse();
            response.AdFlags = list.ContainsKey("AdFlags") ? (string)list["AdFlags"] : string.Empty;
            response.ProviderTiers = (Dictionary<string, int>)DocumentCruncher.ConvertTo(list["Providers"], typeof(Dictionary<string, int>));
            response.AllProviders = new List<string>(response.ProviderTiers.Keys).ToArray();
            response.Sectors = (AdSector[])DocumentCruncher.ConvertTo(list["Sectors"], typeof(AdSector[]));
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Json.Serialize(list)));
            response.DataVersion = BitConverter.ToInt32(hash, 0) & int.MaxValue;
            return response;
        }
    }
}
