/// <summary>
/// A manager of one static-data cache: it is given its cache, and told when the cache has new data.
/// </summary>
public interface IValteriaStaticCacheMgr
{
	SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache StaticDataCache { get; }
	void Initialise(SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache cache);
	void CacheUpdated();
}
