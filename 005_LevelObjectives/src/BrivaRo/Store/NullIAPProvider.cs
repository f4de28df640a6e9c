/*
 * An IAPProvider that contacts no store. Prepare only marks it initialised, and every purchase
 * succeeds at once with fixed currency, price and platform ID. Restore always reports success, and
 * every cost displays as "$".
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SelnoRelClient.Store.Core;

namespace BrivaRo.Store
{
    public class NullIAPProvider : IAPProvider
    {
        private bool mbInitialized;

        public override void Prepare(IList<StoreFront> store, bool forceResync)
        {
            mbInitialized = true;
        }

        public override bool IsInitialized()
        {
            return mbInitialized;
        }

        public override void Purchase(StoreItem item)
        {
            Debug.Log("BF:Null IAP purchase"+item);
            // The completion event fires before Purchase returns, so a caller must register its
            // pending entry before calling Purchase, as StoreManagerBase.ProcessCostsIAP does.
            _OnPurchaseComplete(new IAPPurchaseResult()
            {
                CurrencyCode = "C",
                StoreItemId = item.ItemId,
                LocalPrice = 1,
                PlatformSpecificId = "000000",
                Success = true
            });
        }

        public override void RestorePurchases(System.Action<bool> callback)
        {
            Debug.Log("No IAP restore - all null IAP purchases preserved");
            callback(true);
        }

        public override string GetCostOfItem(InAppPurchaseCost cost)
        {
            return "$";
        }
    }
}
