using System;
using System.Collections.Generic;

namespace BrivaRo.Adverts
{
    /// <summary>
    /// One advert network, as the ad manager drives it.
    /// </summary>
    public interface IAdProvider
    {
        /// <summary>
        /// The settings are the network's own keys and values; the tags name its placements.
        /// </summary>
        void init(Dictionary<string, object> settings, string[] pluginTags);
        /// <summary>
        /// While locked the game is busy and the network must not interrupt it.
        /// </summary>
        void setGameLock(bool locked);
        string getName();
        bool isAvailable(FFAdSector.AdType adType, string sectorName);
        bool isEnabled();
        /// <summary>
        /// The callback is made once, when the advert ends or cannot be shown.
        /// </summary>
        void showAd(FFAdSector.AdType adType, string sectorName, Action<AdvertDisplayResult> onComplete);
    }
}
