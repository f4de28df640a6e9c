/*
 * Wraps the Heyzap SDK as a single MonoBehaviour ad provider for interstitial and rewarded-video
 * placements. init starts the SDK and caches ads only when the game is not locked, the SDK is
 * uninitialised and the device is online; otherwise it keeps its arguments so that isAvailable can
 * retry init later. showAd keeps one pending result callback, which the SDK display listeners
 * resolve to Finished or Failed and then clear, so each call gets at most one result. A failed
 * interstitial load is fetched again after a delay that doubles on each failure.
 */
using Heyzap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Adverts
{
    public class FFHeyZap : MonoBehaviour, IAdProvider
    {
        enum sdkstates
        {
            uninitialised,
            success,
            noconnection,
        }

        /// <summary>
        /// Set only by GetOrCreateGameObject.
        /// </summary>
        static FFHeyZap s_instance;
        public static FFHeyZap Instance
        {
            get { return s_instance; }
        }
        /// <summary>
        /// m_parameters and zoneIDs hold the arguments of a deferred init and are cleared once the
        /// SDK has started.
        /// </summary>
        private Dictionary<string, object> m_parameters;
        private string[] zoneIDs;
        private sdkstates state = sdkstates.uninitialised;
        /// <summary>
        /// Shared by three rewarded-video listener states to count events in pairs; see
        /// incentivizedStateChanged.
        /// </summary>
        private bool reconnected = false;
        bool m_bGameLock = false;
        /// <summary>
        /// Seconds to wait before the next interstitial refetch. It is multiplied by
        /// retryTimeMultiplier after each wait and reset to 1 by interstitial events that other
        /// branches don't handle.
        /// </summary>
        int retryTime = 1;
        int retryTimeMultiplier = 2;

        /// <summary>
        /// Only one callback can be pending, so a new showAd replaces an earlier one that has not
        /// fired yet.
        /// </summary>
        Action<AdvertDisplayResult> m_resultCallback;

        private Boolean internetIsAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
        public static FFHeyZap GetOrCreateGameObject(Transform parent)
        {
            // Creation happens only while there is no instance; later calls return that instance
            // and ignore the parent argument.
            if (Instance == null)
            {
                SelnoRelAdManager.DebugLog(jf.axu(0x1665115D));
                var go = new GameObject(jf.axu(0x16651138));
                s_instance = go.AddComponent<FFHeyZap>();
                go.transform.parent = parent;
                SelnoRelAdManager.DebugLog(jf.axu(0x1665110B));
            }
            return Instance;
        }

        public void init(Dictionary<string, object> parameters, string[] zoneIDs)
        {
            // All three conditions must hold. Otherwise the arguments are stored, and isAvailable
            // calls init again for as long as the state stays uninitialised.
            if (!m_bGameLock && state == sdkstates.uninitialised && internetIsAvailable())
            {
                SelnoRelAdManager.DebugLog(jf.axu(0x166516EF));
                // The dictionary indexer throws KeyNotFoundException when the key is missing, and
                // the as cast gives null when the value is not a string.
                string publisher_id = parameters[jf.axu(0x166516F3)] as string;

                // Start the Heyzap SDK
                Heyzap.HeyzapAds.Start(publisher_id, 1);

                // Set up your ad display listeners
                HZInterstitialAd.SetDisplayListener(adStateChanged);
                HZIncentivizedAd.SetDisplayListener(incentivizedStateChanged);

                // Cache an ad, either incentivized or interstitial.
                HZInterstitialAd.Fetch();
                HZIncentivizedAd.Fetch();

                // Besides the default fetches, each non-empty zone id gets both ad kinds
                // prefetched.
                for (int i = 0; i < zoneIDs.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(zoneIDs[i]))
                    {
                        SelnoRelAdManager.DebugLog(jf.axu(0x166516C8) + zoneIDs[i]);
                        HZInterstitialAd.Fetch(zoneIDs[i]);
                        HZIncentivizedAd.Fetch(zoneIDs[i]);
                    }
                }
                // Once the state is success, isAvailable no longer calls init.
                state = sdkstates.success;
                m_parameters = null;
                this.zoneIDs = null;
                SelnoRelAdManager.DebugLog(jf.axu(0x166516A6));
            }
            else
            {
                m_parameters = parameters;
                this.zoneIDs = zoneIDs;
            }

            // This registration runs on every init call, including deferred and repeated ones made
            // from isAvailable.
            int listIndex = -1;
            string btnTitle = jf.axu(0x16651683);
            if (clickTest == null)
            {
                clickTest = ShowMediationTest;
            }
            MoonBug.AddFunction(listIndex, btnTitle, clickTest);
        }

        public string getName()
        {
            return jf.axu(0x1665166E);
        }

        /// <summary>
        /// watershedValue is the tag handed to the SDK. Each call also refreshes the state: while
        /// uninitialised it tries init, otherwise the state follows current connectivity, so going
        /// offline disables the provider until it is back online. OfferWall and Unknown always give
        /// false.
        /// </summary>
        public bool isAvailable(FFAdSector.AdType adSectorType, string watershedValue)
        {
            SelnoRelAdManager.DebugLog(jf.axu(0x1665167B) + adSectorType + jf.axu(0x16651658) + watershedValue);
            if (state == sdkstates.uninitialised)
            {
                init(m_parameters, zoneIDs);
            }
            else
            {
                state = internetIsAvailable() ? sdkstates.success : sdkstates.noconnection;
            }
            if (isEnabled())
            {
                if (adSectorType == FFAdSector.AdType.Interstitial)
                {
                    return HZInterstitialAd.IsAvailable(watershedValue);
                }
                if (adSectorType == FFAdSector.AdType.RewardedVideo)
                {
                    return HZIncentivizedAd.IsAvailable(watershedValue);
                }
            }
            return false;
        }

        public void showAd(FFAdSector.AdType adSectorType, string watershedValue, Action<AdvertDisplayResult> callback)
        {
            SelnoRelAdManager.DebugLog(jf.axu(0x16651654) + adSectorType + jf.axu(0x16651658) + watershedValue);
            // This availability check may itself start the SDK or change the connection state.
            if (isAvailable(adSectorType, watershedValue))
            {
                m_resultCallback = callback;
                if (adSectorType == FFAdSector.AdType.Interstitial)
                {
                    Heyzap.HZShowOptions options = new HZShowOptions();
                    options.Tag = watershedValue;
                    Heyzap.HZInterstitialAd.ShowWithOptions(options);
                }
                else if (adSectorType == FFAdSector.AdType.RewardedVideo)
                {
                    Heyzap.HZIncentivizedShowOptions options = new Heyzap.HZIncentivizedShowOptions();
                    options.Tag = watershedValue;
                    Heyzap.HZIncentivizedAd.ShowWithOptions(options);
                }
            }
            else
            {
                // The callback is stored and then fired at once with NotReady, so the caller still
                // gets a result.
                m_resultCallback = callback;
                FireResultCallback(AdvertDisplayResult.NotReady);
            }
        }

        /// <summary>
        /// Invokes the callback and then clears it, so a second call delivers nothing.
        /// </summary>
        void FireResultCallback(AdvertDisplayResult result)
        {
            if (m_resultCallback != null)
            {
                m_resultCallback.Invoke(result);
                m_resultCallback = null;
            }
        }

        public bool isEnabled()
        {
            return !m_bGameLock && state == sdkstates.success;
        }

        public void setGameLock(bool gameLock)
        {
            m_bGameLock = gameLock;
        }

        /// <summary>
        /// Listener for interstitial events. The first state completes the pending callback and the
        /// second fails it; both then refetch the same tag if the provider is enabled. The third
        /// state, only while enabled, starts a delayed refetch. Any other state, including the
        /// third while disabled, resets the retry delay to 1.
        /// </summary>
        private void adStateChanged(String state, String tag)
        {
            SelnoRelAdManager.DebugLog(jf.axu(0x1665163C) + state);
            if (state.Equals(jf.axu(0x1665B76D)))
            {
                OnAdCompleted();
                if (isEnabled())
                {
                    HZInterstitialAd.Fetch(tag);
                }
            }
            else if (state.Equals(jf.axu(0x166517E8)))
            {
                OnAdFailed();
                if (isEnabled())
                {
                    HZInterstitialAd.Fetch(tag);
                }
            }
            else if (state.Equals(jf.axu(0x166517E5)) && isEnabled())
            {
                StartCoroutine(LoadOnFail(tag));
            }
            else
            {
                retryTime = 1;
            }
        }
        /// <summary>
        /// Waits the current delay and then doubles it for the next failure before fetching.
        /// Example: successive failures wait 1, 2 and then 4 seconds until an event resets the
        /// delay.
        /// </summary>
        IEnumerator LoadOnFail(String tag)
        {
            yield return new WaitForSeconds(retryTime);
            retryTime *= retryTimeMultiplier;
            if (isEnabled())
            {
                HZInterstitialAd.Fetch(tag);
            }
        }
        /// <summary>
        /// Listener for rewarded-video events. For the first, third and fourth state strings,
        /// Finished is delivered only on every second such event: one event sets reconnected, and
        /// the next clears it and completes. Example: one event of each kind in a row completes
        /// after the second. A failure event reports Failed at once.
        /// </summary>
        private void incentivizedStateChanged(String state, String tag)
        {
            SelnoRelAdManager.DebugLog(jf.axu(0x166517C8) + state);
            if (state.Equals(jf.axu(0x1665B76D)))
            {
                if (reconnected)
                {
                    reconnected = false;
                    OnAdCompleted();
                }
                else
                {
                    reconnected = true;
                }
            }
            else if (state.Equals(jf.axu(0x166517E8)))
            {
                OnAdFailed();
                if (isEnabled())
                {
                    HZIncentivizedAd.Fetch(tag);
                }
            }
            else if (state.Equals(jf.axu(0x166517AD)))
            {
                if (isEnabled())
                {
                    HZIncentivizedAd.Fetch(tag);
                }
                if (reconnected)
                {
                    reconnected = false;
                    OnAdCompleted();
                }
                else
                {
                    reconnected = true;
                }
            }
            else if (state.Equals(jf.axu(0x16651780)))
            {
                if (isEnabled())
                {
                    HZIncentivizedAd.Fetch(tag);
                }
                if (reconnected)
                {
                    reconnected = false;
                    OnAdCompleted();
                }
                else
                {
                    reconnected = true;
                }
            }
            else if (state.Equals(jf.axu(0x166517E5)) && isEnabled())
            {
                HZIncentivizedAd.Fetch(tag);
            }
        }

        /// <summary>
        /// OnAdCompleted and OnAdFailed follow the same invoke-and-clear pattern as
        /// FireResultCallback.
        /// </summary>
        void OnAdCompleted()
        {
            if (m_resultCallback != null)
            {
                m_resultCallback.Invoke(AdvertDisplayResult.Finished);
                m_resultCallback = null;
            }
        }
        void OnAdFailed()
        {
            if (m_resultCallback != null)
            {
                m_resultCallback.Invoke(AdvertDisplayResult.Failed);
                m_resultCallback = null;
            }
        }
        /// <summary>
        /// Static, so it is assigned once and the same delegate is passed to every AddFunction
        /// call.
        /// </summary>
        static MoonBug.CustomFunctionCallback clickTest;
        static void ShowMediationTest()
        {
            Heyzap.HeyzapAds.ShowMediationTestSuite();
        }
    }
}
