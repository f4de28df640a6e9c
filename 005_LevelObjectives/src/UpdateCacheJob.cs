/*
 * Refreshes a set of static data caches in parallel and reports once, after all of them have
 * answered. The constructor copies the list and starts a GetDocument request for each cache. Each
 * callback wraps its outcome in a CacheResult and removes its cache from the pending copy. When
 * the pending list empties, Finish notifies every changed cache, then calls the completion
 * delegate with the first error seen, whether any cache changed, and all results.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SelnoRelClient;

public class UpdateCacheJob
{
	public delegate void Complete(SelnoRelError errorStatus, bool changesOccurred, List<CacheResult> results);

	public class CacheResult
	{
		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		private IValteriaStaticCacheMgr cacheMgr;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		private SelnoRelError error;

		[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
		private bool changesOccurred;

		public IValteriaStaticCacheMgr CacheMgr
		{
			get
			{
				return cacheMgr;
			}
		}

		public SelnoRelError Error
		{
			get
			{
				return error;
			}
		}

		public bool ChangesOccurred
		{
			get
			{
				return changesOccurred;
			}
		}

		public CacheResult(IValteriaStaticCacheMgr cacheMgr, SelnoRelError errorIfAny, bool changesOccurred)
		{
			this.cacheMgr = cacheMgr;
			error = errorIfAny;
			this.changesOccurred = changesOccurred;
		}
	}

	private List<IValteriaStaticCacheMgr> expectedCaches;

	private List<CacheResult> resultsReceived;

	private SelnoRelError firstErrorIfAny;

	private Complete complete;

	private bool anyChangesOccurred;

	public UpdateCacheJob(List<IValteriaStaticCacheMgr> expectedCaches, Complete complete)
	{
		// The list is copied so that removing finished caches does not alter the caller's list.
		this.expectedCaches = new List<IValteriaStaticCacheMgr>(expectedCaches);
		resultsReceived = new List<CacheResult>();
		this.complete = complete;
		// With an empty list, no request starts and complete is never called.
		for (int i = 0; i < this.expectedCaches.Count; i++)
		{
			UpdateCache(this.expectedCaches[i]);
		}
	}

	private void UpdateCache(IValteriaStaticCacheMgr cache)
	{
		cache.StaticDataCache.GetDocument(delegate(SelnoRelError errorIfAny, bool changesOccurred)
		{
			CacheResult result = new CacheResult(cache, errorIfAny, changesOccurred);
			UpdateWithResult(result);
		});
	}

	private void UpdateWithResult(CacheResult result)
	{
		if (expectedCaches.Contains(result.CacheMgr))
		{
			if (firstErrorIfAny == null && result.Error != null)
			{
				firstErrorIfAny = result.Error;
			}
			if (!anyChangesOccurred && result.ChangesOccurred)
			{
				anyChangesOccurred = true;
			}
			// Removal sends a second callback from the same cache to the error branch instead of
			// counting it twice.
			expectedCaches.Remove(result.CacheMgr);
			resultsReceived.Add(result);
			if (expectedCaches.Count == 0)
			{
				Finish();
			}
		}
		else
		{
			UnityEngine.Debug.LogError("cacheResultTypesAsMono: " + result.CacheMgr.GetType().Name);
		}
	}

	private void Finish()
	{
		for (int i = 0; i < resultsReceived.Count; i++)
		{
			if (resultsReceived[i].ChangesOccurred)
			{
				resultsReceived[i].CacheMgr.CacheUpdated();
			}
		}
		complete(firstErrorIfAny, anyChangesOccurred, resultsReceived);
	}
}
