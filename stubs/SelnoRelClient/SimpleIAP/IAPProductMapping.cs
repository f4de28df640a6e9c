// Stand-in for the game-server client's purchase mapping: the store items one app store product pays for.
using System.Collections.Generic;
using SelnoRelClient.Store.Core;

namespace SelnoRelClient.SimpleIAP
{
    public class IAPProductMapping
    {
        readonly List<StoreItem> m_StoreItems = new List<StoreItem>();

        public IAPProductMapping(StoreItem storeItem)
        {
            AddStoreItem(storeItem);
        }

        public void AddStoreItem(StoreItem storeItem)
        {
            if (!m_StoreItems.Contains(storeItem))
            {
                m_StoreItems.Add(storeItem);
            }
        }

        /// <summary>The first item the product was mapped for.</summary>
        public StoreItem GetStoreItem()
        {
            return m_StoreItems[0];
        }

        public bool CostIsConsumable()
        {
            return GetStoreItem().Consumable;
        }

        public string GetPlatformSpecificProductId()
        {
            foreach (StoreCostPackage cost in GetStoreItem().Costs)
            {
                InAppPurchaseCost inAppPurchaseCost = cost as InAppPurchaseCost;
                if (inAppPurchaseCost != null)
                {
                    return GetPlatformSpecificProductId(inAppPurchaseCost);
                }
            }
            return null;
        }

        public static string GetPlatformSpecificProductId(InAppPurchaseCost cost)
        {
            return cost == null ? null : cost.ProductId;
        }
    }
}
