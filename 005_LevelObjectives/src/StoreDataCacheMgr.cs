/*
 * A singleton holds the store's static-data cache and pushes its contents into StoreManager.
 * Initialise stores the cache and immediately calls CacheUpdated. CacheUpdated reads the document
 * synchronously, converts it with StoreDataCache.GetStoreFrontsResponse and hands the fronts over
 * as a StoreFrontCollection.
 */
using System.Collections.Generic;
using SelnoRelClient.Store.Core;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using SelnoRelClient.StaticDataAPI.StaticDataCacheManager;
using BrivaRo.Store;
using UnityEngine;

public class StoreDataCacheMgr : SingletonMonoBehaviour<StoreDataCacheMgr>, IValteriaStaticCacheMgr
{
    public StaticDataCache StaticDataCache
    {
        get { return _staticDataCache; }
    }

    public static StaticDataCache GetStoreDataCacheEditorSafe()
    {
        // Outside play mode the singleton is never touched; a fresh StoreDataCache is returned
        // instead, unconnected to any manager.
        if (Application.isPlaying)
        {
            return Instance.StaticDataCache;
        }

        return new StoreDataCache();
    }

    public void Initialise(StaticDataCache inStaticDataCache)
    {
        _staticDataCache = inStaticDataCache;
        CacheUpdated();
    }

    public void CacheUpdated()
    {
        // The document must be a Dictionary<string, object>. The cast sits outside the try below,
        // so a mismatch throws to the caller.
        GetStoreFrontsResponse response = StoreDataCache.GetStoreFrontsResponse((Dictionary<string, object>)_staticDataCache.GetDocumentSync());
        OnStoreDataCacheManagerReady(response);
    }

    public void OnStoreDataCacheManagerReady(GetStoreFrontsResponse inResponse)
    {
        // A null response or a null fronts array is ignored without logging. Exceptions from
        // building or installing the collection are logged and not rethrown.
        if (inResponse != null 
            && inResponse.StoreFronts != null)
        {
            try
            {
                StoreFrontCollection storeFrontCollection = new StoreFrontCollection(inResponse.StoreFronts, true);

                StoreManager.instance.SetStoreFrontCollection(storeFrontCollection, true);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to initialise the store.  " + e.Message);
                Debug.LogException(e);
            }
        }
    }

    private StaticDataCache _staticDataCache;
}
