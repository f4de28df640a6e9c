/*
 * Holds a key-value configuration dictionary read from a static data cache for a singleton
 * subtype. It reloads that dictionary whenever CacheUpdated is called and raises OnValuesUpdated
 * after each reload. Initialise must run before CacheUpdated or TryGetConfigValue, because both
 * depend on the stored cache.
 */
using System;
using System.Collections.Generic;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using UnityEngine;

public class SelnoRelGlobalConfig<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T>, IValteriaStaticCacheMgr
{
	protected StaticDataCache m_StaticDataCache;

	public StaticDataCache StaticDataCache
	{
		get { return m_StaticDataCache; }
	}



	/// <summary>
	/// Null until loaded, and null again if the cache document is not a string-keyed dictionary;
	/// IsLoaded reports this.
	/// </summary>
	protected virtual Dictionary<string, object> ConfigKeyValues { get; set; }

	public bool IsLoaded
	{
		get { return ConfigKeyValues != null; }
	}

	public event Action OnValuesUpdated;







	/// <summary>
	/// Requires IsLoaded; with a null dictionary this lookup throws.
	/// </summary>
	public bool TryGetConfigValue(string a_key, out object a_value)
	{
		return ConfigKeyValues.TryGetValue(a_key, out a_value);
	}


	public void Initialise(StaticDataCache a_StaticDataCache)
	{
		m_StaticDataCache = a_StaticDataCache;

		Debug.Log(jf.axu(0x166512A3));


		CacheUpdated();
	}





	public void CacheUpdated()
	{
		ConfigKeyValues = m_StaticDataCache.GetDocumentSync() as Dictionary<string, object>;

		if (ConfigKeyValues == null)
		{
			Debug.LogError(jf.axu(0x1665126D));
		}

		// The event is raised even when loading failed, so listeners need to check IsLoaded.
		FireOnValuesUpdated();
	}



	protected virtual void FireOnValuesUpdated()
	{
		if (OnValuesUpdated != null)
		{
			OnValuesUpdated();
		}
	}
}
