// Stand-in for the game-server client's advert priority list: sectors, providers with their tiers, flags and version; kept as JSON text between runs.
using System.Collections.Generic;
using SelnoRelClient.MiniJSON;
using SelnoRelClient.StaticDataAPI.DataCruncher;

namespace SelnoRelClient.AdPriority.AdPriority
{
    public class GetAdPriorityResponse : SelnoRelResponse
    {
        public AdSector[] Sectors;
        public string[] AllProviders;
        public string AdFlags;
        public int DataVersion = -1;
        public Dictionary<string, int> ProviderTiers = new Dictionary<string, int>();

        /// <summary>The provider's tier; 1 for one the list does not rank.</summary>
        public int GetProviderTier(string provider)
        {
            int tier;
            return provider != null && ProviderTiers != null && ProviderTiers.TryGetValue(provider, out tier) ? tier : 1;
        }

        public string Serialise()
        {
            Dictionary<string, object> document = new Dictionary<string, object>();
            document["DataVersion"] = (long)DataVersion;
            document["AdFlags"] = AdFlags;
            document["Providers"] = ProviderTiers;
            document["Sectors"] = DocumentCruncher.ToDocumentValue(Sectors);
            return Json.Serialize(document);
        }

        /// <summary>Fills the list from what Serialise wrote.</summary>
        public void Deserialise(Dictionary<string, object> document)
        {
            if (document == null)
            {
                return;
            }
            object value;
            DataVersion = document.TryGetValue("DataVersion", out value) && value != null ? System.Convert.ToInt32(value) : -1;
            AdFlags = document.TryGetValue("AdFlags", out value) ? value as string : null;
            ProviderTiers = document.TryGetValue("Providers", out value) && value != null ? (Dictionary<string, int>)DocumentCruncher.ConvertTo(value, typeof(Dictionary<string, int>)) : new Dictionary<string, int>();
            AllProviders = new List<string>(ProviderTiers.Keys).ToArray();
            Sectors = document.TryGetValue("Sectors", out value) && value != null ? (AdSector[])DocumentCruncher.ConvertTo(value, typeof(AdSector[])) : null;
        }
    }
}
