using SelnoRelClient.Store.Core;
using UnityEngine;

namespace BrivaRo.Store
{
    /// <summary>
    /// Looks up items in the store fronts held by the scene's store manager.
    /// </summary>
    public sealed class Store
    {
        private static Store sInstance;

        public static Store Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new Store();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// Null when there is no store manager, its store fronts are not set yet, or no item has
        /// the id.
        /// </summary>
        public StoreItem GetStoreItemById(int storeItemId)
        {
            StoreManagerBase storeManager = Object.FindObjectOfType<StoreManagerBase>();
            if (storeManager == null || storeManager.StoreFrontCollection == null)
            {
                return null;
            }
            return storeManager.StoreFrontCollection.GetStoreItem(storeItemId);
        }
    }
}
