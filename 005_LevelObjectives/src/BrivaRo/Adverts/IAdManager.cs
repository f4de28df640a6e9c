using System;

namespace BrivaRo.Adverts
{
    /// <summary>
    /// Shows adverts by sector name, picking among its providers.
    /// </summary>
    public interface IAdManager
    {
        /// <summary>
        /// Told when the app is paused or resumed.
        /// </summary>
        void handleActiveStateChange(bool paused);
        bool isAdSectorAvailable(string sectorName);
        void setGameLock(bool locked);
        /// <summary>
        /// The callback is made once, when the advert ends or cannot be shown.
        /// </summary>
        void showAd(string sectorName, Action<AdvertDisplayResult> onComplete);
    }
}
