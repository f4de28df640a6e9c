/*
 * Builds the ordered list of ad providers for one ad placement by matching plugin names against a
 * priority list. It then asks those providers, in that order, whether an ad is ready, and hands a
 * show request to the first one that says yes. The constructor fixes the list once. isReady and
 * showAd both walk the same list in the same order, so they agree on which provider would be used.
 */
using System;
using System.Collections.Generic;
using AdPriority = SelnoRelClient.AdPriority.AdPriority;
using UnityEngine;

namespace BrivaRo.Adverts
{
    public class FFAdSector
    {
        public enum AdType
        {
            Unknown = 0,
            Interstitial = 1,
            RewardedVideo = 2,
            OfferWall = 3,
        }

        /// <summary>
        /// Pairs a provider with the per-sector tag that is passed to its isAvailable and showAd
        /// calls.
        /// </summary>
        private sealed class AdProviderInfo
        {
            public IAdProvider plugin;
            public string tag;
        }

        public string sectorName { get { return m_sectorName; } }
        /// <summary>
        /// The three SetValue overloads differ only by parameter type, so each this.SetValue call
        /// in the constructor picks its field by the argument's type.
        /// </summary>
        private void SetValue(string value) { m_sectorName = value; }
        private string m_sectorName;

        public AdType sectorType { get { return m_sectorType; } }
        private void SetValue(AdType value) { m_sectorType = value; }
        private AdType m_sectorType;

        public AdPriority.AdSectorMetaData metaData { get { return m_metaData; } }
        private void SetValue(AdPriority.AdSectorMetaData value) { m_metaData = value; }
        private AdPriority.AdSectorMetaData m_metaData;

        
        /// <summary>
        /// Filled only in the constructor, in priority-list order; nothing adds or removes entries
        /// afterwards.
        /// </summary>
        private List<AdProviderInfo> m_adProviders;

        private FFAdSector() { }

        public FFAdSector( string sectorName, AdType sectorType, string[] adSlotPriorityList, List<IAdProvider> orderedAdPlugins, AdPriority.AdSectorMetaData metaData)
        {
            SelnoRelAdManager.DebugLog(jf.axu(0x166511D8) + sectorName);

            this.SetValue(sectorName);
            this.SetValue(sectorType);
            this.SetValue(metaData);

            m_adProviders = new List<AdProviderInfo>(adSlotPriorityList.Length);

            // The outer loop runs over the priority list, so the order follows priority, not
            // plugin order. Names are compared case-insensitively, and the break keeps only the
            // first matching plugin. A listed name with no plugin is skipped, and a name listed
            // twice adds that plugin twice. Example: priority ["b","A"] with plugins [A,B] gives
            // the list [B,A].
            for (int i = 0; i < adSlotPriorityList.Length; i++)
            {
                for (int j = 0; j < orderedAdPlugins.Count; j++)
                {
                    if (orderedAdPlugins[j].getName().ToLower().Equals(adSlotPriorityList[i].ToLower()))
                    {
                        string tag = null;
                        if (this.metaData != null)
                        {
                            // The tag stays null when the sector has no metadata.
                            tag = this.metaData.ParsePluginTag(orderedAdPlugins[j].getName());
                        }
                        m_adProviders.Add(new AdProviderInfo
                        {
                            plugin = orderedAdPlugins[j],
                            tag = tag,
                        });
                        SelnoRelAdManager.DebugLog(string.Format(jf.axu(0x166511A0), sectorName, tag));
                        break;
                    }
                }
            }
            SelnoRelAdManager.DebugLog(jf.axu(0x166511D8) + sectorName + jf.axu(0x16651199));
        }

        /// <summary>
        /// True as soon as any provider reports an ad available; an empty list gives false.
        /// </summary>
        public bool isReady()
        {
            for (int i = 0; i < m_adProviders.Count; ++i)
            {
                if (m_adProviders[i].plugin.isAvailable(sectorType, m_adProviders[i].tag))
                    return true;
            }
            return false;
        }

        public void showAd(System.Action<AdvertDisplayResult> callback)
        {
            bool adOnScreen = false;
            for (int i = 0; i < m_adProviders.Count; ++i)
            {
                if (m_adProviders[i].plugin.isAvailable(sectorType, m_adProviders[i].tag))
                {
                    SelnoRelAdManager.DebugLog(string.Format(jf.axu(0x16651169), m_adProviders[i].plugin.getName(), m_adProviders[i].tag));
                    m_adProviders[i].plugin.showAd(sectorType, m_adProviders[i].tag, callback);
                    adOnScreen = true;
                    break;
                }
            }

            // Failed is reported when no provider was ready, including when the list is empty.
            // Otherwise the chosen provider takes over the callback.
            if (!adOnScreen)
            {
                if (callback != null)
                    callback(AdvertDisplayResult.Failed);
            }
        }
    }
}
