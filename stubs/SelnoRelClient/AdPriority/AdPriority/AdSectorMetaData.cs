// Stand-in for the game-server client's advert sector settings: its type, limits, blacklists and the tag each ad provider gets.
using System.Collections.Generic;

namespace SelnoRelClient.AdPriority.AdPriority
{
    public class AdSectorMetaData
    {
        /// <summary>The advert kind by name (Interstitial, RewardedVideo, OfferWall).</summary>
        public string sectorType;

        /// <summary>Hours after the first start without adverts.</summary>
        public int gracePeriod;

        /// <summary>Adverts a day at most; 0 for no cap.</summary>
        public int impressionsCap;

        /// <summary>Seconds between two adverts.</summary>
        public int impressionsCooldown;

        public string minVersion = string.Empty;

        /// <summary>Comma-separated app versions that get no adverts.</summary>
        public string versionBlacklist = string.Empty;

        /// <summary>Comma-separated device models that get no adverts.</summary>
        public string deviceBlacklist = string.Empty;

        /// <summary>Comma-separated "provider:tag" pairs.</summary>
        public string pluginTags = string.Empty;

        public Dictionary<string, string> ParsePluginTags()
        {
            Dictionary<string, string> tags = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(pluginTags))
            {
                return tags;
            }
            foreach (string pair in pluginTags.Split(','))
            {
                int colon = pair.IndexOf(':');
                if (colon > 0)
                {
                    tags[pair.Substring(0, colon).Trim()] = pair.Substring(colon + 1).Trim();
                }
            }
            return tags;
        }

        /// <summary>The tag for that provider, matched without regard to case; null when it has none.</summary>
        public string ParsePluginTag(string providerName)
        {
            foreach (KeyValuePair<string, string> tag in ParsePluginTags())
            {
                if (string.Equals(tag.Key, providerName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return tag.Value;
                }
            }
            return null;
        }
    }
}
