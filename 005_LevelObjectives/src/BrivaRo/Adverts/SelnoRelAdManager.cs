/*
 * Manages advert sectors for a Unity game as one persistent MonoBehaviour. It fetches an ad
 * priority list from a server through BasicSelnoRelter, or falls back to a copy saved in user
 * settings or a bundled TextAsset, and turns that list into named FFAdSector objects backed by ad
 * providers. Processing a list validates each sector against version, device and custom rules,
 * collects per-provider plugin tags, creates providers up to the configured tier and resets daily
 * counters. Callers ask isAdSectorAvailable, which combines network reachability with cooldown,
 * grace period and impression cap data kept in User settings, and then call showAd. showAd keeps
 * its completion wrapper in static state, so a resume can fail an advert that never reported. Init
 * is called on the instance that CreateInstance returns, and it starts the first load only when
 * given a non-null client.
 */
namespace BrivaRo.Adverts
{
    using BrivaRo;
    using BrivaRo.MiniJSON;
    using SelnoRelClient;
    using SelnoRelClient.AdPriority.AdPriority;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SelnoRelAdManager : MonoBehaviour, IAdManager
    {
        /// <summary>
        /// Controls whether DebugLog, DebugLogWarning and DebugLogError write anything; it is set
        /// by CreateInstance and by the LogMode property.
        /// </summary>
        private static LoggingMode s_LogMode;

        /// <summary>
        /// Tier of each provider named in the last processed priority list. ProcessPriorityList
        /// rebuilds it, and CreateProvidersForSector reads it to skip providers above
        /// s_MaxProviderTier; names absent from it are never filtered out.
        /// </summary>
        private static Dictionary<string, int> s_ProviderTiers;

        /// <summary>
        /// Client that GetOrLoadPriorityList uses to send the priority request; only Init sets it.
        /// </summary>
        private static BasicSelnoRelter s_SelnoRelter;

        /// <summary>
        /// Application version that IsSectorValid compares against each sector's version blacklist
        /// and minimum version.
        /// </summary>
        private static string s_AppVersion;

        private static string[] s_ServerFlags;

        /// <summary>
        /// Optional extra check that runs last in IsSectorValid; when it is set, its result alone
        /// decides a sector that passed the built-in checks.
        /// </summary>
        private static MetaDataValidationDelegate s_CustomMetaDataValidationMethod;

        /// <summary>
        /// Bundled priority lists as a JSON object keyed by list name; if unassigned,
        /// LoadCachedPriorityList loads it from Resources the first time it is needed.
        /// </summary>
        [SerializeField]
        private TextAsset m_PreCachedPriorityList;

        [Tooltip("Use in editor to emulate an advert being available or adverts not being available")]
        [SerializeField]
        private bool m_InEditorDummyAdvertsAvailable = true;

        /// <summary>
        /// Highest provider tier allowed; Init rejects values below 1.
        /// </summary>
        private static int s_MaxProviderTier = 1;

        /// <summary>
        /// Sectors from the last processed list, keyed by lowercased name so FindSector matches
        /// without regard to case; null until a list is processed.
        /// </summary>
        private Dictionary<string, FFAdSector> m_Sectors;

        private List<string> m_ActiveFlags;

        /// <summary>
        /// Providers shared by all sectors. The list grows across list refreshes, and
        /// CreateProvider refuses a second provider with the same name.
        /// </summary>
        private List<IAdProvider> m_Providers;

        private Transform m_Transform;

        /// <summary>
        /// Last lock state passed to setGameLock; CreateProvider applies it to each provider it
        /// creates.
        /// </summary>
        private bool m_GameLocked;

        /// <summary>
        /// Set to true when showAd presents an advert. A resume that finds it set clears it instead
        /// of reloading the priority list.
        /// </summary>
        private static bool s_AdvertInProgress;

        /// <summary>
        /// Completion wrapper for the advert now showing. It sets itself to null when invoked, and
        /// FailPendingAdvertRoutine invokes it with Failed if it is still set shortly after a
        /// resume.
        /// </summary>
        private static Action<AdvertDisplayResult> s_PendingAdCallback;

        /// <summary>
        /// Device model read once through GetDeviceModel and reused for every later device
        /// blacklist check.
        /// </summary>
        private static string s_DeviceModel;
        
        /// <summary>
        /// IAdProvider whose availability follows the singleton's m_InEditorDummyAdvertsAvailable
        /// inspector flag; init and setGameLock do nothing, and isEnabled always returns true.
        /// </summary>
        public class DummyAdProvider : IAdProvider
        {
            private string m_Name;
            
            public DummyAdProvider(string name)
            {
                m_Name = name;
                return;
            }
        
            public void init(Dictionary<string, object> settings, string[] pluginTags)
            {
                return;
            }
        
            public void setGameLock(bool locked)
            {
                return;
            }
        
            public string getName()
            {
                return m_Name;
            }
        
            public bool isAvailable(FFAdSector.AdType adType, string sectorName)
            {
                return SelnoRelAdManager.Instance.m_InEditorDummyAdvertsAvailable;
            }
        
            public bool isEnabled()
            {
                return true;
            }
        
            public void showAd(FFAdSector.AdType adType, string sectorName, Action<AdvertDisplayResult> onComplete)
            {
                throw new NotImplementedException(global::jf.axu(375723372));
            }
        }

        /// <summary>
        /// Raised once for each newly created provider, with the plugin tags gathered for it;
        /// CreateProvider creates nothing when no handler is attached.
        /// </summary>
        public delegate void PluginCreated(IAdProvider provider, string[] pluginTags);

        public delegate bool MetaDataValidationDelegate(string sectorName, AdSectorMetaData metaData);

        /// <summary>
        /// Receives the sector in showAd after the ready check passes and before the impression is
        /// counted and the advert is shown.
        /// </summary>
        public delegate void PrePresentSectorDelegate(FFAdSector sector);

        /// <summary>
        /// Receives the comma-split ad flags of each processed priority list.
        /// </summary>
        public delegate void ProcessServerFlagsDelegate(string[] flags);

        public enum LoggingMode
        {
            Silent,
            Verbose
        }

        /// <summary>
        /// Result of CompareVersions, read as where the current version stands against the minimum:
        /// Lesser means the current version is older than the minimum.
        /// </summary>
        public enum VersionComparison
        {
            Lesser,
            Equal,
            Greater
        }

        public static LoggingMode LogMode
        {
            get
            {
                return s_LogMode;
            }
            set
            {
                s_LogMode = value;
            }
        }

        /// <summary>
        /// Singleton set by CreateInstance; DummyAdProvider reads its inspector flag through it.
        /// </summary>
        public static SelnoRelAdManager Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the single manager and creates it on the first call. An existing component in
        /// the loaded scene is reused; otherwise a new GameObject is made to hold one. Either way
        /// the object is kept across scene loads. Later calls only log and return the same
        /// instance, so the logMode passed on those calls is ignored.
        /// </summary>
        public static SelnoRelAdManager CreateInstance(LoggingMode logMode)
        {
            if (Instance == null)
            {
                s_LogMode = logMode;
                DebugLog(global::jf.axu(375723353) + logMode);
                Instance = FindObjectOfType<SelnoRelAdManager>();
                if (Instance == null)
                {
                    GameObject managerObject = new GameObject(global::jf.axu(375723289));
                    Instance = managerObject.AddComponent<SelnoRelAdManager>();
                    Instance.m_Transform = Instance.GetComponent<Transform>();
                }
                DontDestroyOnLoad(Instance.gameObject);
            }
            else
            {
                DebugLog(global::jf.axu(375724768));
            }
            return Instance;
        }

        /// <summary>
        /// Stores the version, the tier limit and the client, then starts the first priority list
        /// load if the client is not null. A maxProviderTier of 0 or less throws before any state
        /// changes. For example, a limit of 2 lets tier 1 and tier 2 providers through and skips
        /// tier 3.
        /// </summary>
        public void Init(BasicSelnoRelter selnoRelter, string appVersion, int maxProviderTier)
        {
            if (maxProviderTier < 1)
            {
                throw new ArgumentOutOfRangeException(global::jf.axu(375724752));
            }
            DebugLog(global::jf.axu(375724688) + appVersion + global::jf.axu(375724632) + maxProviderTier);
            s_AppVersion = appVersion;
            s_MaxProviderTier = maxProviderTier;
            s_SelnoRelter = selnoRelter;
            if (s_SelnoRelter != null)
            {
                DebugLog(global::jf.axu(375724582));
                GetOrLoadPriorityList();
            }
            else
            {
                DebugLogError(global::jf.axu(375724571));
            }
            return;
        }

        public static event PluginCreated OnPluginCreated;

        public static MetaDataValidationDelegate CustomMetaDataValidationMethod
        {
            get
            {
                return s_CustomMetaDataValidationMethod;
            }
            set
            {
                s_CustomMetaDataValidationMethod = value;
            }
        }

        public static event PrePresentSectorDelegate OnPresentSector;

        public static event ProcessServerFlagsDelegate OnProcessServerFlags;

        /// <summary>
        /// Creates a provider for each name in the sector whose tier does not exceed
        /// s_MaxProviderTier, passing the tags collected for that name or an empty array. Example:
        /// with s_MaxProviderTier 1 and tiers {a:1, b:2}, a is created and b is skipped; a name
        /// missing from the tier table is created.
        /// </summary>
        private void CreateProvidersForSector(AdSector sector, Dictionary<string, List<string>> pluginTags)
        {
            if (m_Providers == null)
            {
                // The initial capacity comes from the first sector only; the same list then serves
                // later sectors and later refreshes.
                m_Providers = new List<IAdProvider>(sector._providers.Length);
            }
            for (int index = 0; index < sector._providers.Length; index++)
            {
                DebugLog(global::jf.axu(375724968) + sector._providers[index]);
                if (s_ProviderTiers.ContainsKey(sector._providers[index]) && s_ProviderTiers[sector._providers[index]] > s_MaxProviderTier)
                {
                    DebugLog(global::jf.axu(375724976) + sector._providers[index] + global::jf.axu(375724929));
                }
                else
                {
                    string[] providerTags;
                    if (pluginTags.ContainsKey(sector._providers[index]))
                    {
                        providerTags = pluginTags[sector._providers[index]].ToArray();
                    }
                    else
                    {
                        providerTags = new string[0];
                    }
                    CreateProvider(sector._providers[index], providerTags);
                }
            }
            return;
        }

        /// <summary>
        /// Adds one provider to the shared list unless no handler is attached, the list is null, or
        /// a provider with the same name (ignoring case) already exists. Only one provider name is
        /// recognised here; any other name yields no provider, and nothing is added.
        /// </summary>
        private void CreateProvider(string providerName, string[] pluginTags)
        {
            if (OnPluginCreated == null)
            {
                DebugLogError(global::jf.axu(375724865));
                return;
            }
            if (m_Providers == null)
            {
                return;
            }
            int index = 0;
            while (index < m_Providers.Count)
            {
                if (providerName.ToLower().Equals(m_Providers[index].getName().ToLower()))
                {
                    DebugLog(global::jf.axu(375724281) + m_Providers[index].getName() + global::jf.axu(375724248));
                    return;
                }
                index++;
            }
            IAdProvider provider = null;
            DebugLog(global::jf.axu(375724220) + providerName);
            if (providerName.ToLower().Equals(global::jf.axu(375724131)))
            {
                Debug.Log(global::jf.axu(375724156) + providerName);
                provider = FFHeyZap.GetOrCreateGameObject(m_Transform);
            }
            if (provider != null)
            {
                // The current lock is applied before handlers see the provider, so a provider
                // created after setGameLock starts in the right state. The provider joins the list
                // only after OnPluginCreated returns.
                provider.setGameLock(m_GameLocked);
                OnPluginCreated(provider, pluginTags);
                m_Providers.Add(provider);
            }
            return;
        }

        /// <summary>
        /// Requests the priority list from the server when the device has any network, sending the
        /// stored data version or -1 if none is stored. A reply that is a GetAdPriorityResponse is
        /// processed and saved. Any other completion, and the no-network case, fall back to
        /// LoadCachedPriorityList; processing of a server reply happens in the completion callback.
        /// </summary>
        public void GetOrLoadPriorityList()
        {
            DebugLogWarning(global::jf.axu(375724079));
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                GetAdPriority request = new GetAdPriority(GetPriorityListName());
                if (!User.Instance.GetSetting(global::jf.axu(375724033), out request.DataVersion))
                {
                    request.DataVersion = -1;
                }
                DebugLog(global::jf.axu(375724539) + request.DataVersion);
                request.selnorelRequestCompleteCallback = delegate(SelnoRelRequest completedRequest)
                {
                    GetAdPriorityResponse response = completedRequest.Response as GetAdPriorityResponse;
                    if (response != null)
                    {
                        DebugLog(global::jf.axu(375723693) + response.Serialise());
                        ProcessPriorityList(response, true);
                        return;
                    }
                    DebugLogError(global::jf.axu(375723632));
                    LoadCachedPriorityList();
                };
                BasicSelnoRelter selnoRelter = s_SelnoRelter;
                GetAdPriority pendingRequest = request;
                BasicSelnoRelter.Options options = new BasicSelnoRelter.Options();
                options.networkErrorAsSelnoRelError = true;
                selnoRelter.Send(pendingRequest, options);
            }
            else
            {
                DebugLogWarning(global::jf.axu(375724500));
                LoadCachedPriorityList();
            }
            return;
        }

        /// <summary>
        /// Loads the list from the copy saved by an earlier server reply. If none is saved or it is
        /// empty, the entry named by GetPriorityListName in the bundled TextAsset is used. The
        /// result is processed with fromServer false, so it never overwrites the saved copy. If
        /// neither source yields text, an error is logged and the current sectors stay as they are.
        /// </summary>
        private void LoadCachedPriorityList()
        {
            DebugLog(global::jf.axu(375724394));
            string cachedList = string.Empty;
            if (!User.Instance.GetSetting(global::jf.axu(375724352), out cachedList) || string.IsNullOrEmpty(cachedList))
            {
                if (m_PreCachedPriorityList == null)
                {
                    m_PreCachedPriorityList = Resources.Load<TextAsset>(global::jf.axu(375724323));
                }
                if (m_PreCachedPriorityList != null)
                {
                    Dictionary<string, object> preCachedLists = global::SelnoRelClient.MiniJSON.Json.Deserialize(m_PreCachedPriorityList.text) as Dictionary<string, object>;
                    if (preCachedLists.ContainsKey(GetPriorityListName()))
                    {
                        cachedList = preCachedLists[GetPriorityListName()] as string;
                    }
                }
            }
            if (!string.IsNullOrEmpty(cachedList))
            {
                GetAdPriorityResponse response = new GetAdPriorityResponse();
                response.Deserialise(MiniJSON.Json.Deserialize(cachedList) as Dictionary<string, object>);
                ProcessPriorityList(response, false);
            }
            else
            {
                DebugLogError(global::jf.axu(375724314));
            }
            return;
        }

        /// <summary>
        /// Rebuilds sectors from a response. A response missing Sectors or AllProviders is rejected
        /// before anything changes. Otherwise a server reply is saved for offline use, a
        /// non-negative data version is stored for the next request, the flags are passed on, the
        /// sectors are cleared and the tier table is rebuilt. Each sector that passes IsSectorValid
        /// then gets providers and an FFAdSector. Daily counters are reset last, so the new sectors
        /// are included.
        /// </summary>
        private void ProcessPriorityList(GetAdPriorityResponse response, bool fromServer)
        {
            if (response != null)
            {
                if (response.Sectors == null)
                {
                    DebugLogError(global::jf.axu(375725771));
                    DebugLogError(global::jf.axu(375725707) + response.Serialise());
                    return;
                }
                if (response.AllProviders == null)
                {
                    DebugLogError(global::jf.axu(375725713));
                    DebugLogError(global::jf.axu(375725707) + response.Serialise());
                    return;
                }
                DebugLog(global::jf.axu(375725611));
                if (fromServer)
                {
                    User.Instance.SetSetting(global::jf.axu(375724352), response.Serialise());
                }
                if (response.DataVersion > -1)
                {
                    User.Instance.SetSetting(global::jf.axu(375724033), response.DataVersion);
                }
                ProcessAdFlags(response.AdFlags);
                if (m_Sectors == null)
                {
                    m_Sectors = new Dictionary<string, FFAdSector>(response.Sectors.Length);
                }
                m_Sectors.Clear();
                s_ProviderTiers = new Dictionary<string, int>();
                int index;
                for (index = 0; index < response.AllProviders.Length; index++)
                {
                    // AllProviders must not repeat a name, because Dictionary.Add throws on a
                    // repeated key.
                    s_ProviderTiers.Add(response.AllProviders[index], response.GetProviderTier(response.AllProviders[index]));
                }
                List<AdSector> validSectors = new List<AdSector>();
                for (index = 0; index < response.Sectors.Length; index++)
                {
                    AdSector sector = response.Sectors[index];
                    DebugLog(global::jf.axu(375725583) + sector.Name);
                    if (!IsSectorValid(sector))
                    {
                        continue;
                    }
                    validSectors.Add(sector);
                }
                // Tags are gathered over all valid sectors first, so a provider created for an
                // earlier sector already receives tags that only later sectors list.
                Dictionary<string, List<string>> pluginTags = CollectPluginTags(validSectors);
                for (index = 0; index < validSectors.Count; index++)
                {
                    DebugLog(global::jf.axu(375725589) + validSectors[index].Name + global::jf.axu(375726055));
                    CreateProvidersForSector(validSectors[index], pluginTags);
                    // A sector is kept only when at least one provider exists by this point. The
                    // list is shared, so providers created for earlier sectors count too.
                    if (m_Providers == null || m_Providers.Count == 0)
                    {
                        continue;
                    }
                    DebugLog(global::jf.axu(375726041) + validSectors[index].metaData.sectorType);
                    // sectorType must be the exact name of an FFAdSector.AdType member, or
                    // Enum.Parse throws. Sector names must be unique ignoring case, because the
                    // lowercased name is added as a dictionary key.
                    FFAdSector adSector = new FFAdSector(validSectors[index].Name, (FFAdSector.AdType)Enum.Parse(typeof(FFAdSector.AdType), validSectors[index].metaData.sectorType), validSectors[index]._providers, m_Providers, validSectors[index].metaData);
                    m_Sectors.Add(validSectors[index].Name.ToLower(), adSector);
                    DebugLog(global::jf.axu(375726003) + adSector.sectorName + global::jf.axu(375725978) + (FFAdSector.AdType)Enum.Parse(typeof(FFAdSector.AdType), validSectors[index].metaData.sectorType) + global::jf.axu(375725928) + m_Providers.Count + global::jf.axu(375725941));
                    if (s_LogMode == LoggingMode.Verbose)
                    {
                        string providerList = string.Empty;
                        int providerIndex = 0;
                        while (providerIndex < validSectors[index]._providers.Length)
                        {
                            providerList = providerList + validSectors[index]._providers[providerIndex] + global::jf.axu(375753425);
                            providerIndex++;
                        }
                        DebugLog(global::jf.axu(375725901) + validSectors[index].Name + global::jf.axu(375725864) + providerList + global::jf.axu(375725873) + m_Providers.Count);
                    }
                }
                ResetDailyCounters();
            }
            return;
        }

        /// <summary>
        /// Merges the plugin tags of every sector into one list per provider name, adding each tag
        /// once. Example: two sectors that both tag provider p with x give p → [x].
        /// </summary>
        private Dictionary<string, List<string>> CollectPluginTags(List<AdSector> sectors)
        {
            Dictionary<string, List<string>> pluginTags = new Dictionary<string, List<string>>();
            int index = 0;
            while (index < sectors.Count)
            {
                Dictionary<string, string> sectorTags = sectors[index].metaData.ParsePluginTags();
                Dictionary<string, string>.Enumerator enumerator = sectorTags.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, string> entry = enumerator.Current;
                    string providerName = entry.Key;
                    string tag = enumerator.Current.Value;
                    if (!pluginTags.ContainsKey(providerName))
                    {
                        pluginTags.Add(providerName, new List<string>());
                    }
                    List<string> providerTags = pluginTags[providerName];
                    if (!providerTags.Contains(tag))
                    {
                        providerTags.Add(tag);
                    }
                    DebugLog(global::jf.axu(375725842) + providerName + global::jf.axu(375725308) + tag);
                }
                index++;
            }
            return pluginTags;
        }

        /// <summary>
        /// Name of the list that is requested from the server and looked up in the bundled
        /// TextAsset.
        /// </summary>
        private string GetPriorityListName()
        {
            return global::jf.axu(375725256);
        }

        /// <summary>
        /// Splits the flag string on commas and hands the array to OnProcessServerFlags when a
        /// handler is attached. "a,b" gives ["a","b"]. A null string is treated as empty, which
        /// splits to one empty element, so handlers receive [""].
        /// </summary>
        private void ProcessAdFlags(string adFlags)
        {
            if (adFlags == null)
            {
                adFlags = string.Empty;
            }
            m_ActiveFlags = new List<string>();
            string[] flags = adFlags.Split(',');
            if (OnProcessServerFlags != null)
            {
                OnProcessServerFlags(flags);
            }
            return;
        }

        /// <summary>
        /// Runs its work only when paused is false, on resume. It resets daily counters, then
        /// either consumes the in-progress flag left by showAd or reloads the priority list. If an
        /// advert callback is still pending, it starts a routine to fail that callback. A call with
        /// paused true does nothing.
        /// </summary>
        public void handleActiveStateChange(bool paused)
        {
            if (!paused)
            {
                ResetDailyCounters();
                if (s_AdvertInProgress)
                {
                    s_AdvertInProgress = false;
                }
                else
                {
                    GetOrLoadPriorityList();
                }
                if (s_PendingAdCallback != null)
                {
                    StartCoroutine(FailPendingAdvertRoutine());
                }
            }
            return;
        }

        /// <summary>
        /// Returns true only when the network is reachable, the sector exists, no cooldown is
        /// active, the install is past its grace period, the impression cap is not reached, and the
        /// sector reports ready. The cooldown, grace period and cap checks read timestamps and
        /// counters kept in User settings.
        /// </summary>
        public bool isAdSectorAvailable(string sectorName)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                FFAdSector sector = FindSector(sectorName);
                if (sector != null)
                {
                    bool cooldownActive = IsCooldownActive(sector);
                    bool withinGracePeriod = IsWithinGracePeriod(sector);
                    bool reachedCap = HasReachedImpressionsCap(sector);
                    bool ready = sector.isReady();
                    if (!cooldownActive && !withinGracePeriod && !reachedCap && ready)
                    {
                        return true;
                    }
                    if (LogMode == LoggingMode.Verbose)
                    {
                        DebugLog(string.Format(global::jf.axu(375725273), sectorName, ready, cooldownActive, withinGracePeriod, reachedCap));
                    }
                }
                else if (LogMode == LoggingMode.Verbose)
                {
                    DebugLogWarning(string.Format(global::jf.axu(375725140), sectorName));
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the sector's advert if the sector exists and is ready; otherwise it reports Failed
        /// at once. Cooldown, grace period and cap are not checked here. The impression count and
        /// cooldown timestamp are recorded before the advert is shown, so they count even if the
        /// advert later fails.
        /// </summary>
        public void showAd(string sectorName, Action<AdvertDisplayResult> onComplete)
        {
            FFAdSector sector = FindSector(sectorName);
            if (sector != null && sector.isReady())
            {
                s_PendingAdCallback = delegate(AdvertDisplayResult result)
                {
                    s_PendingAdCallback = null;
                    DebugLog(global::jf.axu(375723262) + sector.sectorName + global::jf.axu(375723196) + result);
                    // Only a Finished result leaves the in-progress flag set. The
                    // handleActiveStateChange(false) call below then clears it without refetching
                    // the priority list, so a finished advert does not count twice and does not
                    // trigger a reload.
                    s_AdvertInProgress = result.Equals(AdvertDisplayResult.Finished);
                    if (onComplete != null)
                    {
                        onComplete(result);
                    }
                    if (s_AdvertInProgress)
                    {
                        handleActiveStateChange(false);
                    }
                };
                // Set before OnPresentSector runs and before the advert is shown, so a pause and
                // resume during the advert does not reload the priority list.
                s_AdvertInProgress = true;
                if (OnPresentSector != null)
                {
                    OnPresentSector(sector);
                }
                User.Instance.IncrementSetting(global::jf.axu(375725063) + sector.sectorName, 1);
                ForceCooldownTrigger(sector);
                sector.showAd(s_PendingAdCallback);
            }
            else if (onComplete != null)
            {
                onComplete(AdvertDisplayResult.Failed);
            }
            return;
        }

        /// <summary>
        /// Only a change is passed on to existing providers; the stored value also goes to
        /// providers created later in CreateProvider.
        /// </summary>
        public void setGameLock(bool locked)
        {
            if (m_GameLocked != locked)
            {
                m_GameLocked = locked;
                if (m_Providers != null)
                {
                    int index = 0;
                    while (index < m_Providers.Count)
                    {
                        if (m_Providers[index] != null)
                        {
                            m_Providers[index].setGameLock(m_GameLocked);
                        }
                        index++;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Waits three end-of-frame steps after a resume before failing the pending advert. A
        /// result that the provider reports during those frames runs the wrapper first, which
        /// clears s_PendingAdCallback, so this routine then does nothing.
        /// </summary>
        private IEnumerator FailPendingAdvertRoutine()
        {
            DebugLog(global::jf.axu(375723166));
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (s_PendingAdCallback != null)
            {
                DebugLog(global::jf.axu(375723040));
                s_PendingAdCallback(AdvertDisplayResult.Failed);
                s_PendingAdCallback = null;
            }
            yield break;
        }

        /// <summary>
        /// Cooldown is in seconds, measured from the timestamp ForceCooldownTrigger writes; one
        /// second is 10,000,000 ticks. Example: a cooldown of 30 blocks the sector for 300,000,000
        /// ticks after the last showing. A stored 0, as ResetDailyCounters writes, makes the
        /// elapsed time far exceed any cooldown. A zero or negative cooldown turns the check off.
        /// </summary>
        public bool IsCooldownActive(FFAdSector sector)
        {
            if (sector.metaData != null && sector.metaData.impressionsCooldown > 0)
            {
                long lastImpressionTicks = 0;
                // An ArgumentException while reading or comparing the setting is logged, and the
                // sector is then treated as having no cooldown.
                try
                {
                    if (User.Instance.GetSetting(global::jf.axu(375723399) + sector.sectorName, out lastImpressionTicks))
                    {
                        long elapsedTicks = DateTime.Now.Ticks - lastImpressionTicks;
                        if (elapsedTicks < sector.metaData.impressionsCooldown * 10000000L)
                        {
                            return true;
                        }
                    }
                }
                catch (ArgumentException exception)
                {
                    Debug.LogError(string.Format(global::jf.axu(375725539), sector.sectorName, exception.Message, exception.StackTrace));
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the per-sector impression count that showAd increments against the cap. A cap
        /// of 0 or less means no cap, and a missing count means the cap is not reached. Example: a
        /// cap of 3 with a count of 3 is capped.
        /// </summary>
        public bool HasReachedImpressionsCap(FFAdSector sector)
        {
            if (sector.metaData != null && sector.metaData.impressionsCap > 0)
            {
                int impressions = 0;
                if (User.Instance.GetSetting(global::jf.axu(375725063) + sector.sectorName, out impressions) && impressions >= sector.metaData.impressionsCap)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Grace period is in hours, counted from the first-seen time that ResetDailyCounters
        /// stores once; an hour is 36,000,000,000 ticks. Example: 24 hours is 864,000,000,000
        /// ticks. With no stored first-seen time, the period counts as over.
        /// </summary>
        public bool IsWithinGracePeriod(FFAdSector sector)
        {
            if (sector.metaData != null && sector.metaData.gracePeriod > 0)
            {
                long firstSeenTicks = 0;
                if (User.Instance.GetSetting(global::jf.axu(375725477), out firstSeenTicks))
                {
                    long elapsedTicks = DateTime.Now.Ticks - firstSeenTicks;
                    if (elapsedTicks < sector.metaData.gracePeriod * 36000000000)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null before any list is processed or when the name is unknown; lookup ignores
        /// case because keys are stored lowercased.
        /// </summary>
        public FFAdSector FindSector(string sectorName)
        {
            if (m_Sectors != null)
            {
                sectorName = sectorName.ToLower();
                if (m_Sectors.ContainsKey(sectorName))
                {
                    return m_Sectors[sectorName];
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects a sector with no metadata, no providers, a blacklisted app version, an app
        /// version below minVersion, or a blacklisted device model; the blacklist checks ignore
        /// case. Example: blacklist "1.0,1.1" with app version "1.1" rejects the sector. When a
        /// custom validator is set, it decides any sector that passes all of these checks.
        /// </summary>
        private bool IsSectorValid(AdSector sector)
        {
            if (sector.metaData == null)
            {
                DebugLog(global::jf.axu(375725453) + sector.Name + global::jf.axu(375725415));
                return false;
            }
            if (sector._providers.Length == 0)
            {
                DebugLog(global::jf.axu(375725378) + sector.Name + global::jf.axu(375725405));
                return false;
            }
            if (sector.metaData != null)
            {
                int index = 0;
                DebugLog(global::jf.axu(375725371) + sector.metaData.versionBlacklist);
                string[] blacklistedVersions = sector.metaData.versionBlacklist.Split(',');
                for (index = 0; index < blacklistedVersions.Length; index++)
                {
                    DebugLog(global::jf.axu(375725331) + s_AppVersion + global::jf.axu(375718652) + blacklistedVersions[index] + global::jf.axu(375759651));
                    if (s_AppVersion.Equals(blacklistedVersions[index], StringComparison.OrdinalIgnoreCase))
                    {
                        DebugLog(global::jf.axu(375725378) + sector.Name + global::jf.axu(375718619));
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(sector.metaData.minVersion))
                {
                    // Lesser means the app version is older than minVersion; Equal and Greater
                    // pass.
                    if (CompareVersions(sector.metaData.minVersion, s_AppVersion) == VersionComparison.Lesser)
                    {
                        DebugLog(global::jf.axu(375725378) + sector.Name + global::jf.axu(375718529));
                        return false;
                    }
                }
                if (string.IsNullOrEmpty(s_DeviceModel))
                {
                    s_DeviceModel = GetDeviceModel();
                }
                index = 0;
                DebugLog(global::jf.axu(375718468) + sector.metaData.deviceBlacklist);
                string[] blacklistedDevices = sector.metaData.deviceBlacklist.Split(',');
                for (index = 0; index < blacklistedDevices.Length; index++)
                {
                    DebugLog(global::jf.axu(375718450) + s_DeviceModel + global::jf.axu(375718652) + blacklistedDevices[index] + global::jf.axu(375759651));
                    if (s_DeviceModel.Equals(blacklistedDevices[index], StringComparison.OrdinalIgnoreCase))
                    {
                        DebugLog(global::jf.axu(375725378) + sector.Name + global::jf.axu(375718429));
                        return false;
                    }
                }
            }
            if (s_CustomMetaDataValidationMethod != null)
            {
                return s_CustomMetaDataValidationMethod(sector.Name, sector.metaData);
            }
            return true;
        }

        /// <summary>
        /// When the stored day of year differs from today's, sets every sector's impression count
        /// and cooldown timestamp to zero. On the first run no day is stored, so nothing is reset,
        /// and then today's day is saved. The first-seen time used by IsWithinGracePeriod is stored
        /// only if absent, so it keeps the time of the first call.
        /// </summary>
        private void ResetDailyCounters()
        {
            int lastDayOfYear = 0;
            if (User.Instance.GetSetting(global::jf.axu(375718872), out lastDayOfYear))
            {
                DateTime now = DateTime.Now;
                if (now.DayOfYear != lastDayOfYear)
                {
                    if (m_Sectors != null)
                    {
                        Dictionary<string, FFAdSector>.Enumerator enumerator = m_Sectors.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<string, FFAdSector> entry = enumerator.Current;
                            FFAdSector sector = entry.Value;
                            if (sector != null)
                            {
                                Debug.Log(global::jf.axu(375718816) + sector.sectorName);
                                User.Instance.SetSetting(global::jf.axu(375725063) + sector.sectorName, 0);
                                User.Instance.SetSetting(global::jf.axu(375723399) + sector.sectorName, 0L);
                            }
                            else
                            {
                                Debug.LogError(global::jf.axu(375718761) + enumerator.Current.Key);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError(global::jf.axu(375718689));
                    }
                }
            }
            User.Instance.SetSetting(global::jf.axu(375718872), DateTime.Now.DayOfYear);
            long firstSeenTicks = 0;
            if (!User.Instance.GetSetting(global::jf.axu(375725477), out firstSeenTicks))
            {
                User.Instance.SetSetting(global::jf.axu(375725477), DateTime.Now.Ticks);
            }
            return;
        }

        /// <summary>
        /// Compares the parts that both versions have, left to right. The first smaller current
        /// part gives Lesser, the first larger gives Greater, and equal parts throughout give
        /// Equal. A part that fails to parse on either side is skipped, and if no part compared
        /// equal the result is Lesser. Examples: with minimum 1.2, current 1.1 is Lesser, 1.3 is
        /// Greater, and 1.2 or 1.2.5 is Equal.
        /// </summary>
        private VersionComparison CompareVersions(string minimumVersion, string currentVersion)
        {
            string[] minimumParts = minimumVersion.Split('.');
            string[] currentParts = currentVersion.Split('.');
            int minimumPart = 0;
            int currentPart = 0;
            bool anyPartEqual = false;
            int partCount = (minimumParts.Length <= currentParts.Length) ? minimumParts.Length : currentParts.Length;
            for (int index = 0; index < partCount; index++)
            {
                if (int.TryParse(minimumParts[index], out minimumPart) && int.TryParse(currentParts[index], out currentPart))
                {
                    if (currentPart < minimumPart)
                    {
                        return VersionComparison.Lesser;
                    }
                    if (currentPart == minimumPart)
                    {
                        anyPartEqual = true;
                        continue;
                    }
                    return VersionComparison.Greater;
                }
            }
            if (anyPartEqual)
            {
                return VersionComparison.Equal;
            }
            return VersionComparison.Lesser;
        }

        /// <summary>
        /// Reads a static string field from a Java class through AndroidJavaClass and returns it as
        /// the device model.
        /// </summary>
        private string GetDeviceModel()
        {
            string deviceModel = null;
            AndroidJavaClass buildClass = new AndroidJavaClass(global::jf.axu(375718125));
            deviceModel = buildClass.GetStatic<string>(global::jf.axu(375718132));
            return deviceModel;
        }

        /// <summary>
        /// Stores the current time as the sector's last showing, which starts its cooldown in
        /// IsCooldownActive.
        /// </summary>
        public void ForceCooldownTrigger(string sectorName)
        {
            User.Instance.SetSetting(global::jf.axu(375723399) + sectorName, DateTime.Now.Ticks);
            return;
        }

        public void ForceCooldownTrigger(FFAdSector sector)
        {
            ForceCooldownTrigger(sector.sectorName);
            return;
        }

        /// <summary>
        /// Writes the message through a shared format string, only in Verbose mode. In Silent mode
        /// the warning and error helpers below also write nothing.
        /// </summary>
        public static void DebugLog(string message)
        {
            if (s_LogMode == LoggingMode.Verbose)
            {
                Debug.Log(string.Format(global::jf.axu(375734078), (object)message));
            }
            return;
        }

        public static void DebugLogWarning(string message)
        {
            if (s_LogMode == LoggingMode.Verbose)
            {
                Debug.LogWarning(string.Format(global::jf.axu(375734078), (object)message));
            }
            return;
        }

        public static void DebugLogError(string message)
        {
            if (s_LogMode == LoggingMode.Verbose)
            {
                Debug.LogError(string.Format(global::jf.axu(375734078), (object)message));
            }
            return;
        }

    }
}
