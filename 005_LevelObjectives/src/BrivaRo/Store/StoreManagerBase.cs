/*
 * Base for a store manager that runs purchases of store items and grants their rewards; ownership
 * records, saving, non-IAP costs and reward effects are left to derived classes.
 * SetStoreFrontCollection must run first, since it subscribes to the IAP provider's completion
 * event and marks the manager initialised. Purchase picks a path by the item's costs, and a single
 * in-app cost adds a pending entry before asking the provider to buy. When the provider reports a
 * result, ProcessIAPResult settles the matching pending entry, or else grants the item directly
 * and calls OnPurchaseComplete.
 */
using UnityEngine;
using SelnoRelClient.Store.Core;
using System.Collections.Generic;

namespace BrivaRo.Store
{
    public abstract class StoreManagerBase : MonoBehaviour
    {
        public delegate void SuccessHandler(StoreItem item);
        public delegate void FailureHandler(StoreItem item);

        private bool mbInitialized;

        public bool IsInitialized
        {
            get { return mbInitialized; }
            protected set { mbInitialized = value; }
        }

		private StoreFrontCollection mStoreFrontCollection;
        public StoreFrontCollection StoreFrontCollection { get { return mStoreFrontCollection; } }

        public virtual void SetStoreFrontCollection(StoreFrontCollection sfs, bool bForceFreshDownload)
        {
            Debug.Log("Store Manager Called", gameObject);
            // Purchases still pending from an earlier call are dropped here, so their callbacks
            // will not run and their results take the direct path in ProcessIAPResult.
            mItemsAwaitingPurchase = new List<ItemToBePurchased>();

            // With no provider the manager stays uninitialised, so every Purchase call fails at
            // once.
            if (IAPManager.Instance.Provider != null)
            {
                // Removing before adding keeps a single subscription when this method runs more
                // than once.
                IAPManager.Instance.Provider.OnPurchaseComplete -= ProcessIAPResult;
                IAPManager.Instance.Provider.OnPurchaseComplete += ProcessIAPResult;

                mStoreFrontCollection = sfs;
                IAPManager.Instance.Provider.Prepare(sfs.StoreFronts, bForceFreshDownload);
                IsInitialized = true;
            }
            else
            {
                Debug.LogError("No IAP Provider yet StoreFrontCollection was set.");
            }
        }

        //Function call to initiate an IAP purchase (or alternative but coded in external storemanagers)
        public virtual void Purchase(StoreItem item, SuccessHandler successCallback, FailureHandler failureCallback = null)
        {
            // Before setup the failure callback runs at once with the item, and nothing is
            // charged.
            if (!IsInitialized)
            {
                Debug.LogError("StoreManager has not been setup - ensure that the SetStoreFrontCollection function is being called on the derived custom store function.");
                if (failureCallback != null)
                {
                    failureCallback(item);
                }
                return;
            }

            // On payment success, the item's rewards are granted (not stored for later, so a pack is revealed).
            SuccessHandler successCallback2 = delegate (StoreItem item2)
            {
                // The wrapper grants the item with bSave false, then runs the caller's callback;
                // free items, non-IAP costs and matched IAP results all pass through it.
                ProcessPurchasedItem(item2, false);
                if (successCallback != null)
                {
                    successCallback(item2);
                }
            };

            FailureHandler failureCallback2 = delegate (StoreItem item2)
            {
                if (failureCallback != null)
                {
                    failureCallback(item2);
                }
            };

            DoItemProcess(item, successCallback2, failureCallback2);
        }

        private void DoItemProcess(StoreItem item, SuccessHandler successCallback, FailureHandler failureCallback)
        {
            // The path depends on the costs. No costs means a free item, which succeeds at once.
            // Exactly one InAppPurchaseCost goes to the IAP provider. Any other single cost, or
            // several costs even if one is an IAP cost, goes to the derived ProcessCosts.
            if (item.Costs == null || item.Costs.Length == 0)
            {
                if (successCallback != null)
                {
                    successCallback(item);
                }
            }
            else if (item.Costs.Length == 1)
            {
                InAppPurchaseCost inapp = item.Costs[0] as InAppPurchaseCost;
                if (inapp != null)
                {
                    ProcessCostsIAP(item, inapp, successCallback, failureCallback);
                }
                else
                {
                    ProcessCosts(item, successCallback, failureCallback);
                }
            }
            else
            {
                ProcessCosts(item, successCallback, failureCallback);
            }
        }
        
        /*
                Called when the whole bundle of purchased store-items is ready
        */
        public void ProcessPurchasedItem(StoreItem item, bool bSave )
        {
            Debug.Log(string.Format("Purchase {0} ({1}) was Successful", item.Name, item.ItemId), gameObject);

            bool bFlagProcessed = false;
            
            // A consumable is granted every time. A non-consumable is marked owned on its first
            // grant, and later grants of it are ignored, rewards included.
            if (item.Consumable)
            {
                bFlagProcessed = true;
            }
            else if (!IsItemPurchased(item.ItemId))
            {
                SetItemPurchased(item.ItemId,bSave);
                bFlagProcessed = true;
            }
            else
            {
                Debug.Log(string.Format("Purchase {0} ({1}) was was ignored as it has already been purchased", item.Name, item.ItemId), gameObject);
            }

            if (bFlagProcessed)
            {
                // Reward packages are handled in array order, and a reference reward can recurse
                // back into this method for the item it points to.
                for (int i=0;i< item.Rewards.Length;i++)
                { 
                    ProcessRewardPackage(item, item.Rewards[i], bSave );
				}
            }
        }
        
        public abstract bool IsItemPurchased(int storeItemId);
        protected abstract void SetItemPurchased(int storeItemId, bool bToWriteToDisk);  //This should include a save

        protected abstract void ProcessCosts(StoreItem item, SuccessHandler successCallback, FailureHandler failureCallback);

        protected virtual void ProcessCostsIAP(StoreItem item, InAppPurchaseCost cost, SuccessHandler successCallback, FailureHandler failureCallback)
        {
            //Store the callbacks together in the mItemsAwaiting for when the purchase comes back from the IAP manager

            if (item == null)
            {
                // A null item fails through the callback, passed as null, while missing setup or a
                // missing cost throws below.
                Debug.LogError("IAP item purchase cancelled due to null item");
                if (failureCallback != null)
                {
                    failureCallback(item);
                }

                return;
            }

            if (!IsInitialized)
            {
                throw new System.Exception("StoreManager not initialised");
            }

            if (cost == null)
            {
                throw new System.Exception("STORE FRONT ITEM ERROR - IAP PURCHASE DOESN'T HAVE ANY COST ASSOCIATED WITH IT" + item.Name);
            }

            // The lambda matches the private overload that stores a pending entry and turns
            // result.Success into the success or failure callback. The entry must exist before
            // Purchase below, because a provider such as NullIAPProvider reports completion
            // synchronously.
            DoItemProcess(item, delegate (IAPPurchaseResult result)
            {
                if (result.Success)
                {
                    if (successCallback != null)
                    {
                        successCallback(item);
                    }
                }
                else if (failureCallback != null)
                {
                    failureCallback(item);
                }
            });

            IAPManager.Instance.Provider.Purchase(item);
        }

        private void DoItemProcess(StoreItem item, IAPProvider.PurchaseCompleteHandler callback)
        {
            if (mItemsAwaitingPurchase == null)
            {
                mItemsAwaitingPurchase = new List<ItemToBePurchased>();
            }

            mItemsAwaitingPurchase.Add(new ItemToBePurchased() { mItem = item, mCallback = callback });
        }

        private void ProcessRewardPackage(StoreItem item, StoreRewardPackage rewardPack, bool bToSave)
        {
            ItemReferenceReward itemRef = rewardPack as ItemReferenceReward;

            if (itemRef != null)
            {
                // The reference is resolved by decrypted store front name and item name. The
                // referenced item then goes through the same consumable and ownership rules, with
                // the same bSave value.
                StoreItem refItem = StoreFrontCollection.GetStoreItem(itemRef.decryptedStoreRef, itemRef.decryptedItemRef);
                if (refItem != null)
                {
                    ProcessPurchasedItem(refItem, bToSave);
                }
                else
                {
                    Debug.LogError(string.Format("Item Reference ({0}->{1}) specified in {2} StoreItem, not found", itemRef.StoreRef, itemRef.ItemRef, item.Name));
                }
            }
            else
            {
                ProcessReward(item, rewardPack, bToSave);

			}
        }        

        private void ProcessIAPResult(IAPPurchaseResult iapResult)
        {
            // A result with no pending entry, e.g. one whose entry a later SetStoreFrontCollection
            // cleared, is looked up by StoreItemId, granted with bSave true and reported through
            // OnPurchaseComplete.
            if (!ProcessIAPResultExecuteAwaitingCallback(iapResult))
            {
                StoreItem item = StoreFrontCollection.GetStoreItem(iapResult.StoreItemId);
                if (item != null)
                {
                    Debug.Log(string.Format("Purchased {0} with iap id {1}", item.Name, iapResult.PlatformSpecificId));
                    ProcessPurchasedItem(item,true);


                    OnPurchaseComplete(item,true,true);

                }
                else
                {
                    Debug.LogError(string.Format("No Store Item found with matching iap product id {0}", iapResult.StoreItemId));
                }
            }
        }

        public abstract void ProcessReward(StoreItem item, StoreRewardPackage package, bool bToSave);

        public abstract void OnPurchaseComplete(StoreItem item, bool overallSuccess, bool iapSuccess);

		/// <summary>
		/// Pending IAP requests in the order they were made; each pairs an item with the callback
		/// that turns its result into success or failure.
		/// </summary>
		List<ItemToBePurchased> mItemsAwaitingPurchase;

        private class ItemToBePurchased
        {
            public StoreItem mItem;
            public IAPProvider.PurchaseCompleteHandler mCallback;
        }

        private bool ProcessIAPResultExecuteAwaitingCallback(IAPPurchaseResult iapResult)
        {
            bool bProcessed = false;

            if (mItemsAwaitingPurchase != null)
            {
                // Only the first pending entry with the matching item ID is settled, so two
                // pending buys of item 7 are settled oldest first, one per result.
                for (int i = 0; i < mItemsAwaitingPurchase.Count; i++)
                {
                    if (mItemsAwaitingPurchase[i].mItem.ItemId == iapResult.StoreItemId)
                    {
                        // The callback runs before its entry is removed; any entries it appends
                        // land after index i, so RemoveAt still removes the settled one.
                        mItemsAwaitingPurchase[i].mCallback(iapResult);
                        mItemsAwaitingPurchase.RemoveAt(i);

                        bProcessed = true;
                        break;
                    }
                }
            }
            return bProcessed;
        }
    }
}
