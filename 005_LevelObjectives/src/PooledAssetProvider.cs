/*
 * Keeps one TrackAssetPoolGroup per theme name, each on a child GameObject, and resolves asset
 * requests against a ResourceMan.Context by scanning its themes from last to first. Groups must
 * exist for a context's themes, via CreatePoolGroupsForContext, before lookups on that context,
 * because GetAssetPool throws when a visited theme has no group. AddAssetPool loads a base asset
 * and its numbered variations from one theme, wraps them in a TrackAssetFactory, registers the
 * pool under the base path and maps each variation path to it. The loaders and
 * UpdatePoolInstanceCounts share a YieldTimer to spread work over frames, and the Log helpers
 * report per-pool timings.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PooledAssetProvider : MonoBehaviour, IThemedAssetProvider
{
	/// <summary>
	/// Copied into each pool group when CreatePoolGroup makes it; groups made earlier keep the
	/// value they were given.
	/// </summary>
	public bool debugAutoGrowAssetPools;

	/// <summary>
	/// Theme name to its pool group; keys are unique, so CreatePoolGroup on a theme that already
	/// has a group throws from Dictionary.Add.
	/// </summary>
	Dictionary<string, TrackAssetPoolGroup> themedPools = new Dictionary<string, TrackAssetPoolGroup>();

	public PooledAssetProvider()
	{
	}

	[ContextMenu("Log Asset Instantiate times")]
	public void LogAssetInstantiateTimes(bool useGenericName = false, int cap = int.MaxValue)
	{
		this.Log("Log Asset Instantiate times", (AssetPool pool) => pool.averageCreateTime, useGenericName, cap);
	}

	[ContextMenu("Log Asset load times")]
	public void LogAssetLoadTimes(bool useGenericName = false, int cap = int.MaxValue)
	{
		this.Log("Log Asset load times", (AssetPool pool) => this.GetLoadTime(pool), useGenericName, cap);
	}

	/// <summary>
	/// Only a TrackAssetFactory reports a load time; pools with any other factory count as 0 and
	/// sort last.
	/// </summary>
	private float GetLoadTime(AssetPool pool)
	{
		TrackAssetFactory trackAssetFactory = pool.assetFactory as TrackAssetFactory;
		if (trackAssetFactory != null)
		{
			return trackAssetFactory.MaxReferenceLoadTime;
		}
		return 0f;
	}

	/// <summary>
	/// Builds one Debug.Log report: a header with the entry count and all theme names, then one row
	/// per pool, slowest first by the given measure, shown in milliseconds.
	/// </summary>
	private void Log(string title, Func<AssetPool, float> measuredTime, bool useGenericName = false, int cap = int.MaxValue)
	{
		List<PooledAssetProvider.AssetEntry> assetEntries = this.CompileAssetEntries();

		List<PooledAssetProvider.AssetEntry> sortedEntries = (from e in assetEntries
		orderby measuredTime(e.pool) descending
		select e).ToList<PooledAssetProvider.AssetEntry>();
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(title + ": " + sortedEntries.Count);
		stringBuilder.Append(" # : load time ms : theme : path");
		Dictionary<string, TrackAssetPoolGroup>.Enumerator enumerator = this.themedPools.GetEnumerator();
		while (enumerator.MoveNext())
		{
			stringBuilder.Append(" " + enumerator.Current.Key);
		}
		stringBuilder.AppendLine();
		int j;
		for (j = 0; j < sortedEntries.Count; j++)
		{
			PooledAssetProvider.AssetEntry assetEntry = sortedEntries[j];
			// Seconds become milliseconds, right-aligned in 8 characters with three decimals, so
			// 0.0125 s prints as "  12.500".
			string timeText = string.Format("{0,8:N3}", measuredTime(assetEntry.pool) * 1000f);
			string padding = string.Empty;
			// Pads the theme to 15 characters so the paths line up; a theme of 15 or more
			// characters gets no padding.
			while (padding.Length < 15 - assetEntry.theme.Length)
			{
				padding += " ";
			}
			string displayPath = (!useGenericName) ? assetEntry.assetPath : ResourceMan.ResMan.PrettyAssetName(assetEntry.assetPath);
			stringBuilder.AppendLine(string.Format("{0,5}  {1}  {2}{3} : {4}", new object[]
			{
				j.ToString("0000"),
				timeText,
				assetEntry.theme,
				padding,
				displayPath
			}));
			// After the row at index cap is written, adds a note on how many are hidden and stops;
			// with the default int.MaxValue this never happens, because j stays below Count.
			if (j >= cap && j < sortedEntries.Count)
			{
				stringBuilder.AppendLine("... but the remaining " + (sortedEntries.Count - cap) + " are hidden.");
				break;
			}
		}
		Debug.Log(stringBuilder.ToString(), base.gameObject);
	}

	/// <summary>
	/// Flattens every theme's unique pools into one entry each, tagged with the asset path key and
	/// the theme it was found under.
	/// </summary>
	public List<PooledAssetProvider.AssetEntry> CompileAssetEntries()
	{
		List<PooledAssetProvider.AssetEntry> entries = new List<PooledAssetProvider.AssetEntry>();
		Dictionary<string, TrackAssetPoolGroup>.Enumerator enumerator = this.themedPools.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<string, TrackAssetPoolGroup> keyValuePair = enumerator.Current;
			string themeName = keyValuePair.Key;
			TrackAssetPoolGroup poolGroup = enumerator.Current.Value;
			Dictionary<string, AssetPool>.Enumerator uniquePoolsEnumerator = poolGroup.GetUniquePoolsEnumerator();
			while (uniquePoolsEnumerator.MoveNext())
			{
				entries.Add(new PooledAssetProvider.AssetEntry
				{
					assetPath = uniquePoolsEnumerator.Current.Key,
					theme = themeName,
					pool = uniquePoolsEnumerator.Current.Value
				});
			}
		}
		return entries;
	}

	/// <summary>
	/// Hands out the live dictionary's enumerator, so creating a pool group while it is in use
	/// invalidates it.
	/// </summary>
	public Dictionary<string, TrackAssetPoolGroup>.Enumerator GetThemedPoolEnumerator()
	{
		return this.themedPools.GetEnumerator();
	}

	/// <summary>
	/// A snapshot: groups created later are not in the returned array.
	/// </summary>
	public TrackAssetPoolGroup[] GetThemedPoolGroups()
	{
		return this.themedPools.Values.ToArray<TrackAssetPoolGroup>();
	}

	public int themedPoolCount
	{
		get
		{
			return this.themedPools.Count;
		}
	}

	public bool TryGetAssetPoolGroup(string themeName, out TrackAssetPoolGroup tapg)
	{
		return this.themedPools.TryGetValue(themeName, out tapg);
	}

	/// <summary>
	/// Creates a group only for themes that lack one, so a second call with the same context adds
	/// nothing.
	/// </summary>
	public void CreatePoolGroupsForContext(ResourceMan.Context context)
	{
		for (int i = 0; i < context.count; i++)
		{
			TrackAssetPoolGroup trackAssetPoolGroup;
			if (!this.TryGetAssetPoolGroup(context[i], out trackAssetPoolGroup))
			{
				this.CreatePoolGroup(context[i]);
			}
		}
	}

	public TrackAssetPoolGroup CreatePoolGroup(string themeName)
	{
		// The group's GameObject is named after the theme and parented under this provider.
		TrackAssetPoolGroup result = new GameObject("PoolGroup_" + themeName).AddComponent<TrackAssetPoolGroup>();
		result.debugAutoGrowAssetPools = this.debugAutoGrowAssetPools;
		result.transform.parent = base.transform;
		this.themedPools.Add(themeName, result);
		return result;
	}

	public void ResetAllTargetInstances()
	{
		Dictionary<string, TrackAssetPoolGroup>.Enumerator enumerator = this.themedPools.GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.Value.ResetAllTargetInstances();
		}
	}

	/// <summary>
	/// Runs each group's UpdateInstanceCounts in turn and yields only when the timer asks, so
	/// several groups can finish in one frame. Progress covers the whole run: with 4 groups,
	/// half-way through the third (groupIndex 2, progress 0.5) reports 2.5 / 4 = 0.625.
	/// </summary>
	public IEnumerator UpdatePoolInstanceCounts(TrackAssetPoolGroup.UpdateType type, YieldTimer yieldTimer, Action<float> progressCallback = null)
	{
		int groupIndex = 0;
		Dictionary<string, TrackAssetPoolGroup>.Enumerator enumerator = this.themedPools.GetEnumerator();
		while (enumerator.MoveNext())
		{
			TrackAssetPoolGroup poolGroup = enumerator.Current.Value;
			// The lambda captures groupIndex, which rises only after a group finishes, so each
			// report uses its own group's index.
			IEnumerator groupUpdate = poolGroup.UpdateInstanceCounts(type, yieldTimer, delegate(float progress)
			{
				if (progressCallback != null)
				{
					progressCallback((groupIndex + progress) / this.themedPools.Count);
				}
			});
			// Inner steps run back to back; the group's current value is passed up only on steps
			// where the timer says to yield.
			while (groupUpdate.MoveNext())
			{
				if (yieldTimer.ShouldYield())
				{
					yield return groupUpdate.Current;
					yieldTimer.ResumedFromYield();
				}
			}
			groupIndex++;
		}
	}

	/// <summary>
	/// Returns true whenever a pool exists for the path, even if the pool handed out no token, so
	/// callers must also check assetToken for null, as TakeAsset does.
	/// </summary>
	public bool TryTakeAsset(string assetPath, ResourceMan.Context context, out AssetToken assetToken)
	{
		AssetPool assetPool;
		string themeName;
		if (this.GetAssetPool(assetPath, context, out assetPool, out themeName))
		{
			assetPool.TryTake(out assetToken);
			return true;
		}
		assetToken = null;
		return false;
	}

	/// <summary>
	/// Themes are scanned last to first, so a later theme's pool wins over an earlier one with the
	/// same path. Each theme visited before a match must have a group or this throws, listing the
	/// known themes; if none has the path it returns false with both outs null.
	/// </summary>
	public bool GetAssetPool(string assetPath, ResourceMan.Context context, out AssetPool assetPool, out string themeName)
	{
		for (int i = context.count - 1; i >= 0; i--)
		{
			TrackAssetPoolGroup trackAssetPoolGroup;
			if (!this.themedPools.TryGetValue(context[i], out trackAssetPoolGroup))
			{
				StringBuilder stringBuilder = new StringBuilder();
				Dictionary<string, TrackAssetPoolGroup>.KeyCollection.Enumerator enumerator = this.themedPools.Keys.GetEnumerator();
				while (enumerator.MoveNext())
				{
					string theme = enumerator.Current;
					stringBuilder.Append(theme + " ");
				}
				throw new Exception("operation for: " + assetPath + " within theme(s): " + context + " found no TrackAssetPoolGroup for theme: " + stringBuilder.ToString());
			}
			if (trackAssetPoolGroup.TryGetAssetPool(assetPath, out assetPool))
			{
				themeName = context[i];
				return true;
			}
		}
		assetPool = null;
		themeName = null;
		return false;
	}

	public void TakeAsset(string assetPath, ResourceMan.Context context, out AssetToken assetToken)
	{
		// A null or empty path logs an error and returns a null token without any pool lookup.
		if (string.IsNullOrEmpty(assetPath))
		{
			Debug.LogError("assetPath: ", base.gameObject);
			assetToken = null;
			return;
		}
		if (!this.TryTakeAsset(assetPath, context, out assetToken))
		{
			Debug.LogError("TryTakeAsset: " + assetPath + " within theme(s): " + context, base.gameObject);
			return;
		}
		// A pool was found but it gave no token.
		if (assetToken == null)
		{
			Debug.LogError(string.Concat(new object[]
			{
				"TryTakeAsset: ",
				assetPath,
				" within theme(s): ",
				context,
				" - Cannot take an asset if thematic pool doesn't exist"
			}), base.gameObject);
		}
	}

	/// <summary>
	/// Drives AddAssetPool to completion in this one call with a timer that never yields; result
	/// stays null when no theme holds the asset.
	/// </summary>
	public AssetPool AddAssetPoolImmediately(ResourceMan.Context themes, string assetPath, bool shouldTrackRefLoadTimes)
	{
		AssetPool result = null;
		IEnumerator enumerator = this.AddAssetPool(themes, assetPath, shouldTrackRefLoadTimes, YieldTimer.NeverYield, delegate(AssetPool p)
		{
			result = p;
		});
		// The body is empty on purpose: each MoveNext runs the coroutine up to its next yield.
		while (enumerator.MoveNext())
		{
		}
		return result;
	}

	/// <summary>
	/// Coroutine that finds or builds the pool for a path. A theme qualifies if it holds the base
	/// path or variation 1; only the first qualifying theme, scanning last to first, is used before
	/// the loop breaks, and callback gets that pool, or null when none qualifies.
	/// </summary>
	public IEnumerator AddAssetPool(ResourceMan.Context themes, string assetPath, bool shouldTrackRefLoadTimes, YieldTimer yieldTimer, Action<AssetPool> callback)
	{
		// A realtime timer loads through the async API and yields every frame until each request
		// is done; otherwise each load is synchronous.
		bool isRealtime = yieldTimer.IsRealtime;
		string basePath;
		// basePath is the path with any variation removed; firstVariationPath is variation 1, so
		// themes that ship only numbered variants still qualify.
		TrackSystemHelper.RemoveAssetPathVariation(assetPath, out basePath);
		string firstVariationPath;
		TrackSystemHelper.SetAssetPathVariation(assetPath, 1, out firstVariationPath);
		AssetPool assetPool = null;
		for (int i = themes.count - 1; i >= 0; i--)
		{
			if (yieldTimer.ShouldYield())
			{
				yield return new WaitForSeconds(0f);
				yieldTimer.ResumedFromYield();
			}
			if (!ResourceMan.ResMan.Instance.HasFile(themes[i], basePath) && !ResourceMan.ResMan.Instance.HasFile(themes[i], firstVariationPath))
			{
				continue;
			}
			string themeName = themes[i];
			TrackAssetPoolGroup poolGroup;
			this.TryGetAssetPoolGroup(themeName, out poolGroup);
			// A pool already under basePath for this theme ends the search without loading
			// anything.
			if (poolGroup.TryGetAssetPool(basePath, out assetPool))
			{
				break;
			}
			// Capacity 11 fits the base asset plus up to 10 variations.
			List<float> loadTimes = new List<float>(11);
			List<UnityEngine.Object> loadedAssets = new List<UnityEngine.Object>(11);
			List<string> loadedPaths = new List<string>(11);
			if (ResourceMan.ResMan.Instance.HasFile(themeName, basePath))
			{
				// Times come from realtimeSinceStartup, so in realtime mode they include the
				// frames spent waiting for the request.
				float startTime = Time.realtimeSinceStartup;
				UnityEngine.Object asset;
				if (isRealtime)
				{
					var request = ResourceMan.ResMan.Instance.LoadObjectWithThemeAsync(themeName, basePath, typeof(UnityEngine.Object));
					while (!request.IsDone())
					{
						yieldTimer.ForceYield();
						yield return null;
						yieldTimer.ResumedFromYield();
					}
					asset = request.Asset;
				}
				else
				{
					asset = ResourceMan.ResMan.Instance.LoadObjectWithTheme<UnityEngine.Object>(themeName, basePath);
				}
				loadedAssets.Add(asset);
				loadedPaths.Add(basePath);
				loadTimes.Add(Time.realtimeSinceStartup - startTime);
				if (yieldTimer.ShouldYield())
				{
					yield return new WaitForSeconds(0f);
					yieldTimer.ResumedFromYield();
				}
			}
			// Variations are probed from 1 upward and loading stops at the first missing number:
			// with files for 1, 2 and 4, only 1 and 2 load.
			for (int variation = 1; variation <= 10; variation++)
			{
				string variationPath;
				TrackSystemHelper.SetAssetPathVariation(basePath, variation, out variationPath);
				if (!ResourceMan.ResMan.Instance.HasFile(themeName, variationPath))
				{
					break;
				}
				float variationStartTime = Time.realtimeSinceStartup;
				UnityEngine.Object variationAsset;
				if (isRealtime)
				{
					var variationRequest = ResourceMan.ResMan.Instance.LoadObjectWithThemeAsync(themeName, variationPath, typeof(UnityEngine.Object));
					while (!variationRequest.IsDone())
					{
						yieldTimer.ForceYield();
						yield return null;
						yieldTimer.ResumedFromYield();
					}
					variationAsset = variationRequest.Asset;
				}
				else
				{
					variationAsset = ResourceMan.ResMan.Instance.LoadObjectWithTheme<UnityEngine.Object>(themeName, variationPath);
				}
				loadedAssets.Add(variationAsset);
				loadedPaths.Add(variationPath);
				loadTimes.Add(Time.realtimeSinceStartup - variationStartTime);
				if (yieldTimer.ShouldYield())
				{
					yield return new WaitForSeconds(0f);
					yieldTimer.ResumedFromYield();
				}
			}
			// The asset and time lists are filled in step, so each asset keeps its own load time
			// by index.
			TrackAssetFactory assetFactory = new TrackAssetFactory(loadedAssets, loadTimes, shouldTrackRefLoadTimes);
			assetPool = poolGroup.AddAssetPool(assetFactory, basePath, 0);
			for (int j = 0; j < loadedPaths.Count; j++)
			{
				// Each loaded variation path is registered against basePath through
				// AddAssetPoolMap; the base path itself needs no entry.
				if (loadedPaths[j] != basePath)
				{
					poolGroup.AddAssetPoolMap(basePath, loadedPaths[j]);
				}
			}
			break;
		}
		if (callback != null)
		{
			callback(assetPool);
		}
	}

	/// <summary>
	/// One row from CompileAssetEntries: a pool with the path key and theme it was found under.
	/// </summary>
	public class AssetEntry
	{
		public string assetPath;

		public string theme;

		public AssetPool pool;
	}
}
