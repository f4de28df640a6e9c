using System.Collections.Generic;
using SelnoRelClient.Store.Core;
using UnityEngine;

namespace BrivaRo.Store
{
    /* Contains everything needed for an IAP blackbox from either Unitys IAP framework or a third party 
     * solution. Purchase completions must be reported via the callback delegate for sucessful
     * IAP feedback into the StoreManager
     */
    public abstract class IAPProvider : MonoBehaviour
    {
        /// <summary>
        /// Every purchase, success or failure, must be reported through OnPurchaseComplete, or
        /// awaiting store callbacks never run.
        /// </summary>
        public delegate void PurchaseCompleteHandler(IAPPurchaseResult result);

        public event PurchaseCompleteHandler OnPurchaseComplete;

        /// <summary>
        /// The store fronts to sell. forceResync asks for fresh data instead of cached.
        /// </summary>
        public abstract void Prepare(IList<StoreFront> store, bool forceResync);

        public abstract bool IsInitialized();

        public abstract void Purchase(StoreItem item);

        public abstract void RestorePurchases(System.Action<bool> callback);

        public abstract string GetCostOfItem(InAppPurchaseCost cost);

        protected virtual void _OnPurchaseComplete(IAPPurchaseResult result)
        {
            // A purchase with no subscribers is silently dropped.
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(result);
            }
        }

        protected void Log(string log)
        {
            // Passes the gameObject as context, so the log entry links to this object in the
            // editor.
            Debug.Log("IAP::" + log, gameObject);
        }

        protected void LogWarning(string log)
        {
            Debug.LogWarning("IAP::" + log, gameObject);
        }

        protected void LogError(string log)
        {
            Debug.LogError("IAP::" + log, gameObject);
        }
    }
}
