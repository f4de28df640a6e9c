/*
 * Checks and converts a cached static-data document whose values are store fronts. Both validation
 * hooks run the same two passes. The first is a structural pass that rejects any value that isn't
 * a StoreFront, or any null item, cost or reward element. The second flags repeated front and item
 * IDs. GetStoreFrontsResponse packs the document's values into a response array for the store
 * without validating them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelnoRelClient.Store.Core;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using UnityEngine;
using SelnoRelClient;

public class StoreDataCache : StaticDataCache
{
    public override string SectorName
    {
        get { return "Stores"; }
    }
    
    /// <summary>
    /// Returns false at the first value that isn't a StoreFront, or the first null item, cost or
    /// reward element, after logging a warning. An empty document returns true. The Items, Costs
    /// and Rewards arrays are indexed directly, so only null elements inside them are reported.
    /// </summary>
    private bool ValidateStoreFronts(Dictionary<string, object> inDataCache)
    {
        foreach (KeyValuePair<string, object> x in inDataCache)
        {
            
            StoreFront baseStore = x.Value as StoreFront;
            if (baseStore == null)
            {
                Debug.LogWarning("Invalid document.  Unable to validate cast to StoreFront.");
                return false;
            }
            
            
            for (int j = 0; j < baseStore.Items.Length; j++)
            {
                StoreItem item = baseStore.Items[j];
                if (item == null)
                {
                    Debug.LogWarning("Invalid document.  Unable to validate cast to StoreItemBase." +
                                     baseStore.StoreFrontId);
                    return false;
                }
                
                for (int i =0 ; i < item.Costs.Length; i++)
                {
                    if (item.Costs[i] == null)
                    {
                        Debug.LogWarning("Invalid document. Unable to validate cast to StoreItemCost. "+ item.ItemId);
                        return false;
                    }
                }
                
                for (int i =0 ; i < item.Rewards.Length; i++)
                {
                    if (item.Rewards[i] == null)
                    {
                        Debug.LogWarning("Invalid document. Unable to validate cast to ItemReward. "+ item.ItemId);
                        return false;
                    }
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Unlike the structural pass, this one keeps going after an error, so every duplicate is
    /// logged before it returns false. Item IDs must be unique across the whole document, not just
    /// within one front: the same item ID in two different fronts counts as a duplicate.
    /// </summary>
    private bool ValidateDeserialisationStoreFronts(Dictionary<string, object> inDataCache)
    {
        List<int> storeItemIds = new List<int>();
        List<int> storeFrontIds = new List<int>();
        
        bool hasErrors = false;
            
        foreach (KeyValuePair<string, object> x in inDataCache)
        {
            // The cast result is used without a null check. ValidateDeserialisation runs
            // ValidateStoreFronts first, so values that aren't StoreFronts never get this far.
            StoreFront f = x.Value as StoreFront;

            if (storeFrontIds.Contains(f.StoreFrontId))
            {
                Debug.LogError("Duplicate StoreFront ID found in purchase config: " + f.StoreFrontId);
                hasErrors = true;
            }
            else
            {
                storeFrontIds.Add(f.StoreFrontId);
            }
            
            for (int j = 0; j < f.Items.Length; j++)
            {
                StoreItem item = f.Items[j];
                
                if (storeItemIds.Contains(item.ItemId))
                {
                    Debug.LogError("Duplicate item ID found in purchase config: " + item.ItemId);
                    hasErrors = true;
                }
                else
                {
                    storeItemIds.Add(item.ItemId);
                }
            }
        }
        
        return !hasErrors;
    }
    
    
    private bool ValidateDeserialisation(Dictionary<string, object> inDataCache)
    {
        // Order matters here: the duplicate pass dereferences every front and item, so it must run
        // only after this pass has ruled out null entries.
        if (!ValidateStoreFronts(inDataCache))
        {
            return false;
        }
        
        return ValidateDeserialisationStoreFronts(inDataCache);
    }
    
    /// <summary>
    ///   Called in the Editor when performing a Bundle Build.
    /// </summary>
    protected override bool BuildtimeValidate(Dictionary<string, object> inDataCache)
    {
        return ValidateDeserialisation(inDataCache);
    }

    /// <summary>
    ///   Called in live / dev server environments.
    /// </summary>
    protected override bool RuntimeValidate(Dictionary<string, object> inDataCache)
    {
        return ValidateDeserialisation(inDataCache);
    }
    
    /// <summary>
    /// Values are enumerated in the dictionary's own order, so the array follows that order rather
    /// than any ID order.
    /// </summary>
    internal static GetStoreFrontsResponse GetStoreFrontsResponse(Dictionary<string, object> inDataCache)
    {
        GetStoreFrontsResponse response = new GetStoreFrontsResponse();
        IEnumerator<object> storeEnumerator = inDataCache.Values.GetEnumerator();

        List<StoreFront> storeFronts = new List<StoreFront>();
        while (storeEnumerator.MoveNext())
        {
            // A value that isn't a StoreFront becomes a null entry in the array rather than being
            // dropped.
            StoreFront store = storeEnumerator.Current as StoreFront;
            storeFronts.Add(store);
        }

        response.StoreFronts = storeFronts.ToArray();
        return response;
    }
}
