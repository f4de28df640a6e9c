/*
 * Holds a set of store fronts and indexes them for lookup by front ID, front name and item ID. The
 * constructor optionally encrypts each front in place, copies the array and builds the
 * dictionaries once; later calls only read them. Building fails with DuplicateStoreEntryException
 * when IDs or names repeat, while null fronts or items are logged and skipped. Every lookup
 * returns null when nothing matches.
 */
using SelnoRelClient.Store.Core;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Store
{
    public class StoreFrontCollection
    {
        private StoreFront[] storeFronts;

        private Dictionary<int, StoreItem> mIDToStoreItem;
        private Dictionary<int, StoreFront> mIDToStoreFront;
        private Dictionary<string, StoreFront> mNameToStoreFront;
        private Dictionary<StoreItem, StoreFront> mItemToStoreFront;
        private Dictionary<int, StoreFront> mItemIdToStoreFront;

        public StoreFrontCollection(StoreFront[] sfs, bool encrypt)
        {
            // Encrypt runs on the caller's StoreFront objects before the copy, so those objects
            // change too; Array.Copy copies only the references, and both arrays hold the same
            // fronts.
            if (encrypt)
            {
                EncryptStoreFronts(sfs);
            }

            storeFronts = new StoreFront[sfs.Length];
            System.Array.Copy(sfs, storeFronts, sfs.Length);

            GenerateHashes();
        }

        public IList<StoreFront> StoreFronts
        {
            get { return storeFronts; }
        }

        private void EncryptStoreFronts(StoreFront[] encryptTargets)
        {
            foreach (StoreFront sf in encryptTargets)
            {
                sf.Encrypt();
            }
        }

        private void GenerateHashes()
        {
            mIDToStoreItem = new Dictionary<int, StoreItem>();
            mIDToStoreFront = new Dictionary<int, StoreFront>();
            mNameToStoreFront = new Dictionary<string, StoreFront>();
            mItemToStoreFront = new Dictionary<StoreItem, StoreFront>();
            mItemIdToStoreFront = new Dictionary<int, StoreFront>();

            for (int i = 0; i < storeFronts.Length; i++)
            {
                StoreFront sf = storeFronts[i];

                if (sf == null)
                {
                    Debug.LogError("Null Pointer Storefront - this may be an issue with the Store Configuration Item");
                    continue;
                }

                // Front IDs and names must each be unique; the first repeat throws out of the
                // constructor, so no collection is created.
                if (mIDToStoreFront.ContainsKey(sf.StoreFrontId))
                {
                    throw new DuplicateStoreEntryException("Two+ store fronts with same ID:" + sf.StoreFrontId);
                }

                if (mNameToStoreFront.ContainsKey(sf.Name))
                {
                    throw new DuplicateStoreEntryException("Two+ store fronts with same Name:" + sf.StoreFrontId);
                }

                mIDToStoreFront.Add(sf.StoreFrontId, sf);
                mNameToStoreFront.Add(sf.Name, sf);

                // Item IDs are checked across all fronts, not per front, so the same ID in two
                // fronts also throws; this is what lets GetStoreItem(int) and GetStoreFrontByItem
                // map an ID to a single item and front.
                for (int i2 = 0; i2 < sf.Items.Length; i2++)
                {
                    StoreItem si = sf.Items[i2];

                    if (si == null)
                    {
                        Debug.LogError("Null Pointer Storeitem from Storefront:" + sf.Name);
                        continue;
                    }
                    
                    //Check that all store items have distinct hashes i.e. not reusing IDs
                    if (mIDToStoreItem.ContainsKey(si.ItemId))
                    {
                        throw new DuplicateStoreEntryException("Two+ store items with same ID:" + si.ItemId);
                    }

                    mIDToStoreItem.Add(si.ItemId, si);
                    mItemToStoreFront.Add(si, sf);
                    mItemIdToStoreFront.Add(si.ItemId, sf);
                }
            }
        }

        public StoreItem GetStoreItem(int itemId)
        {
            StoreItem res;
            mIDToStoreItem.TryGetValue(itemId, out res);
            return res;
        }

        /// <summary>
        /// Finds the front by name, then scans its items in order and returns the first with the
        /// given name; StoreManagerBase resolves ItemReferenceReward entries this way. Returns null
        /// if the front or the item is missing.
        /// </summary>
        public StoreItem GetStoreItem(string storeFrontname, string itemName)
        {
            StoreFront rs;
            if (!mNameToStoreFront.TryGetValue(storeFrontname, out rs))
            {
                return null;
            }

            for (int i=0;i< rs.Items.Length;i++)
            {
                if (rs.Items[i].Name == itemName)
                {
                    return rs.Items[i];
                }
            }

            return null;
        }

        public StoreFront GetStoreFront(int id)
        {
            StoreFront res;
            mIDToStoreFront.TryGetValue(id, out res);
            return res;
        }

        public StoreFront GetStoreFront(string name)
        {
            StoreFront res;
            mNameToStoreFront.TryGetValue(name, out res);
            return res;
        }
        
		/// <summary>
		/// Reads the item ID map filled alongside mIDToStoreItem, so the owning front is found
		/// without scanning the fronts.
		/// </summary>
		public StoreFront GetStoreFrontByItem(int itemID)
        {
            StoreFront res;
            mItemIdToStoreFront.TryGetValue(itemID, out res);
            return res;
        }
    }
}
