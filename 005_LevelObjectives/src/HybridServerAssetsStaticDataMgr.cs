/*
 * Holds the static-data cache passed to Initialise and returns it through StaticDataCache;
 * CacheUpdated takes no action. Before Initialise runs, the property returns null.
 */
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using UnityEngine;
using HybridServerAssets;

public class HybridServerAssetsStaticDataMgr : SingletonMonoBehaviour<HybridServerAssetsStaticDataMgr> , IValteriaStaticCacheMgr
{
    public StaticDataCache StaticDataCache
    {
        get
        {
            return m_StaticDataCache;
        }
    }

    private StaticDataCache m_StaticDataCache;

    public void Initialise(StaticDataCache staticDataCache)
    {

        m_StaticDataCache = staticDataCache;
    }

    public void CacheUpdated()
    {


    }

}
