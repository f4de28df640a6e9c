#define HUGOADVERTS_LOG

using UnityEngine;
using System.Collections.Generic;
using BrivaRo.Adverts;
using System;
using System.Collections;
using System.Diagnostics;
using SelnoRelClient.AdPriority;


/// <summary>
/// Initialises and manages adverts for the game through SelnoRelAdManager.
/// Adverts are requested by AdSector enum IDs, which are mapped to the sector names known to the ad plugin.
/// Music and sound effects are paused while a non-interstitial advert is presented.
/// </summary>
public class MiderelAdverts : SingletonMonoBehaviour<MiderelAdverts>
{
    /// <summary>
    /// Adverts must only be accessed via enum IDs.
    /// </summary>
    public enum AdSector
    {
        TicketReward,

        [System.Obsolete("MenuRewards Needs deleting after sprint 17, maintained to keep old dev build's adverts & ticket system working.")]
        MenuRewards
    };

    [Tooltip("Use in editor to emulate an advert being available or adverts not being available")]
    [SerializeField]
    private bool m_InEditorAdvertsAvailable = true;

    private BrivaRo.Adverts.IAdManager m_ffAdsController = null;
    private FFAdSector m_ActiveAdSector = null;

    private List<string> m_SectorDisplayMarkers;

    [DebuggerHidden]
    IEnumerator TestingAdManagerInEditor()
    {
        yield break;
    }

    /// <summary>
    /// The -= before each += stops a handler from being added twice if Start runs again.
    /// OnPluginCreated has no such guard.
    /// </summary>
    void Start()
    {
        m_SectorDisplayMarkers = new List<string>();

        isTakeoverAdActive = false;
        m_ffAdsController = BrivaRo.Adverts.SelnoRelAdManager.CreateInstance(BrivaRo.Adverts.SelnoRelAdManager.LoggingMode.Silent);
        BrivaRo.Adverts.SelnoRelAdManager.OnPluginCreated += SetAppPausedState;
        BrivaRo.Adverts.SelnoRelAdManager.CustomMetaDataValidationMethod = SectorMetaDataValidationCheck;
        BrivaRo.Adverts.SelnoRelAdManager.OnPresentSector -= SectorServerCallback;
        BrivaRo.Adverts.SelnoRelAdManager.OnPresentSector += SectorServerCallback;
        BrivaRo.Adverts.SelnoRelAdManager.OnProcessServerFlags -= MetaDataValidationCheckCallback;
        BrivaRo.Adverts.SelnoRelAdManager.OnProcessServerFlags += MetaDataValidationCheckCallback;
        BrivaRo.Adverts.SelnoRelAdManager.Instance.Init((SelnoRelClient.BasicSelnoRelter)SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter(null), Application.version, 1);

        StartCoroutine(TestingAdManagerInEditor());

        // Background pause logic.
        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += BackgroundPauseCallback;

        // Lock adverts while a level is running.
        SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += PerformMusicStopForAdvert;
        SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += PerformMusicRestartFromAdvert;
    }


    /// <summary>
    /// Check if a sector display has been marked for display on the pause screen.
    /// This is a temporarily solution until we have a dynamic pause menu system.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasDisplayMarkerSet(string id)
    {
        for (int i = 0; i < m_SectorDisplayMarkers.Count; i++)
        {
            if (m_SectorDisplayMarkers[i].Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Set a sector display ID to be spawned on the pause screen.
    /// </summary>
    /// <param name="id"></param>
    public void SetDisplayMarker(string id)
    {
        if (!HasDisplayMarkerSet(id))
        {
            m_SectorDisplayMarkers.Add(id);
        }
    }

    void Update()
    {
        bool hasGameController = SingletonMonoBehaviour<GameController>.Instance != null;
    }

    /// <summary>
    /// Background Pause callback for the game controller.
    /// </summary>
    /// <param name="isPaused"></param>
    private void BackgroundPauseCallback(bool isPaused)
    {

        // Only resuming is passed on to the ad manager; pausing is not forwarded.
        if (m_ffAdsController != null && isPaused == false)
        {
            m_ffAdsController.handleActiveStateChange(isPaused);
        }
    }

    public void SetGameLock(bool isLocked)
    {
        if (m_ffAdsController != null)
        {
            m_ffAdsController.setGameLock(isLocked);
        }
    }

    /// <summary>
    /// FFAdsController package creation callback - Used to initialise the plugin.
    /// </summary>
    /// <param name="pluginInstance"></param>
    /// <param name="sectorList"></param>
    private void SetAppPausedState(BrivaRo.Adverts.IAdProvider pluginInstance, string[] sectorList)
    {
        Dictionary<string, object> initialisationData = new Dictionary<string, object>();

        // Only the plugin named "test" gets the isGameActive entry; every other plugin gets its
        // publisher key from the build config.
        string pluginName = pluginInstance.getName().ToLower();
        if (pluginName.Equals("test"))
        {
            // Test manager will need the active state notation.
            initialisationData.Add("isGameActive", BuildConfig.GetData("isGameActive"));
        }
        else
        {
            string publisherKey = jf.axu(0x166516F3);
            initialisationData.Add(publisherKey, BuildConfig.GetData(publisherKey));
        }

        pluginInstance.init(initialisationData, sectorList);
    }

    private void SetAppPausedState(string[] sectorList)
    {
    }

    public void DisplayAdvert(AdSector adSector, Action<BrivaRo.Adverts.AdvertDisplayResult> OnAdDisplayComplete)
    {
        FFAdSector adSectorObj = GetSector(adSector);

        // When the sector cannot be found, the callback still gets Failed, so callers always hear
        // back.
        if (adSectorObj == null)
        {
            UnityEngine.Debug.LogError("MiderelAdverts: Could not locate Sector " + adSector);

            if (OnAdDisplayComplete != null)
            {
                OnAdDisplayComplete(BrivaRo.Adverts.AdvertDisplayResult.Failed);
            }

            MetricsManager.LogEventWithParameters("Miderel_Advert_Display_NoSector", new Dictionary<string, string>()
            {
                { "sector", GetSectorName(adSector) }
            });

            return;
        }

        if (m_ffAdsController != null)
        {
            Log("Displaying advert for sector " + adSector);

            m_ActiveAdSector = adSectorObj;

            // Set before showing the advert, so the flag is already true while the advert is being
            // displayed.
            isTakeoverAdActive = true;

            // Pauses the music and sound effects before the advert is requested.
            SectorServerCallback(GetSector(adSector));

            m_ffAdsController.showAd(GetSectorName(adSector), OnAdDisplayComplete);
        }
        else
        {
            if (OnAdDisplayComplete != null)
            {
                OnAdDisplayComplete(BrivaRo.Adverts.AdvertDisplayResult.Failed);
            }
        }
    }

    /// <summary>
    /// Tells the caller whether the advert is ready to be displayed - Normally to check if the advert flags are valid
    /// </summary>
    /// <param name="adSector"></param>
    /// <returns></returns>
    public bool IsAdSectorAvailable(AdSector adSector)
    {
        // In the editor the result comes only from the inspector flag and never from the plugin.
        if (Application.isEditor)
        {
            return m_InEditorAdvertsAvailable;
        }

        return m_ffAdsController != null && m_ffAdsController.isAdSectorAvailable(GetSectorName(adSector));
    }

    /// <summary>
    /// Return the string literal ID of the requested sector to plugin.
    /// </summary>
    /// <param name="adSector"></param>
    /// <returns></returns>
    public string GetSectorName(AdSector adSector)
    {
        switch (adSector)
        {
            case AdSector.TicketReward:
                return "heistTicketReward";
            case AdSector.MenuRewards:
                return "rewardsMenu";

            // Values with no mapping fall back to the ticket reward sector.
            default:
                return "heistTicketReward";
        }
    }

    private void SectorServerCallback(FFAdSector localSectorRef)
    {
        // Interstitial adverts leave the audio playing. For other types, the current sound effects
        // setting is saved before it is turned off.
        if (localSectorRef.sectorType != FFAdSector.AdType.Interstitial &&
            ValteriaMusicController.Instance != null)
        {
            ValteriaMusicController.Instance.Pause();

            m_sfxEnabledTempStore = SingletonMonoBehaviour<AudioController>.Instance.sfxEnabledTemp;
            SingletonMonoBehaviour<AudioController>.Instance.sfxEnabledTemp = false;
            UnityEngine.Debug.Log("M Sfx :: " + m_sfxEnabledTempStore);
        }
    }

    private bool SectorMetaDataValidationCheck(string sector_id, SelnoRelClient.AdPriority.AdPriority.AdSectorMetaData sectorData)
    {
        Log("Flags for " + sector_id);
        return true;
    }

    /// <summary>
    /// Call staged after server's advertMetaData is downloaded
    /// </summary>
    /// <param name="flags"></param>
    private static void MetaDataValidationCheckCallback(string[] flags)
    {
        Log("MetaData flags = " + string.Join(",", flags));
    }

    #region "Regions"
    /// <summary>
    /// Because of Conditional, calls to these are removed when HUGOADVERTS_LOG is not defined, and
    /// their arguments are not evaluated either.
    /// </summary>
    [Conditional("HUGOADVERTS_LOG")]
    private static void Log(string toLog)
    {
        UnityEngine.Debug.Log(string.Format("HUGOADVERTS :: {0}", toLog));
    }

    [Conditional("HUGOADVERTS_LOG")]
    private static void Warning(string toLog)
    {
        UnityEngine.Debug.LogWarning(string.Format("HUGOADVERTS :: {0}", toLog));
    }

    [Conditional("HUGOADVERTS_LOG")]
    private static void Err(string toLog)
    {
        UnityEngine.Debug.LogError(string.Format("HUGOADVERTS :: {0}", toLog));
    }
    #endregion

    /// <summary>
    /// Despite the name, this only locks adverts for the running level.
    /// </summary>
    private static void PerformMusicStopForAdvert()
    {
        SingletonMonoBehaviour<MiderelAdverts>.Instance.SetGameLock(true);
    }

    private static void PerformMusicRestartFromAdvert()
    {
        SingletonMonoBehaviour<MiderelAdverts>.Instance.SetGameLock(false);
    }

    public FFAdSector GetSector(MiderelAdverts.AdSector adSector)
    {
        // Sector lookup needs SelnoRelAdManager; any other IAdManager gets null, and DisplayAdvert
        // then reports Failed.
        if (m_ffAdsController is SelnoRelAdManager)
        {
            SelnoRelAdManager manager = m_ffAdsController as SelnoRelAdManager;
            return manager.FindSector(GetSectorName(adSector));
        }

        return null;
    }

    public SelnoRelAdManager GetManagerHack()
    {
        if (m_ffAdsController is SelnoRelAdManager)
        {
            return m_ffAdsController as SelnoRelAdManager;
        }

        return null;
    }

    #region Audio System Mutes for Heist Controller Singletons

    private bool m_sfxEnabledTempStore = true;
    public bool isTakeoverAdActive { get; private set; }

    #endregion
}
