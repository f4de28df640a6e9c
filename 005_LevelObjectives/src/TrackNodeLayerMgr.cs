/*
 * Manages one layer of track objects on a TrackNode. SetLayer chooses the layer metadata and
 * configuration. UpdateViewAssetsInRange then takes views from asset pools for objects in range
 * and returns those that leave it. The object data repeats once per cache iteration, and each
 * repeat gets its own slot, so view ids run iteration * dataCount + index. ClearLayer returns
 * every view, and subclasses can hold back views through IsTrackViewDisabled.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[ExecuteInEditMode]
public class TrackNodeLayerMgr : MonoBehaviour
{
	[System.Flags]
	public enum ViewState
	{
		Destroyed = 2
	}

	public const int kMaxData = 128;
	public const int kMaxViews = 1024;

	public TrackNode parentNode;
	public TrackLayerMeta layerMeta;
	public TrackLayerCache layerTrackCache;
	public int layerConfigIdx;

	public ResourceMan.Context themeContext;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _trackViewCount;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _activeViewCount;

	[HideInInspector]
	public new Transform transform;
	[HideInInspector]
	public new GameObject gameObject;

	/// <summary>
	/// Parallel arrays indexed by view id: viewTokens holds the pool token and views holds the view
	/// taken from it; a slot is active when both are set.
	/// </summary>
	protected AssetToken[] viewTokens = new AssetToken[1024];
	protected ITrackObjectTrackView[] views = new ITrackObjectTrackView[kMaxViews];

	public int trackViewCount
	{
		get { return _trackViewCount; }
	}

	void trackViewCountSet(int value)
	{
		_trackViewCount = value;
	}

	public int activeViewCount
	{
		get { return _activeViewCount; }
	}

	void activeViewCountSet(int value)
	{
		_activeViewCount = value;
	}

	public string layerPath { get { return layerMeta == null ? null : layerMeta.layerPath; } }

	private TrackServiceProvider serviceProvider;

	private void Awake()
	{
		transform = base.transform;
		gameObject = base.gameObject;
	}

	public virtual void Initialise(TrackServiceProvider serviceProvider)
	{
		this.serviceProvider = serviceProvider;
	}

	public virtual void SetLayer(TrackLayerMeta layerMeta, ResourceMan.Context themeContext, int layerConfigIdx = -1)
	{
		this.layerMeta = layerMeta;
		this.themeContext = themeContext;
		this.layerConfigIdx = layerConfigIdx;

		// An out-of-range index is only logged; -1 skips the check.
		if(this.layerConfigIdx != -1 && this.layerConfigIdx >= layerMeta.layerPrefab.configurationCount)
		{
			Debug.LogError(string.Format("Config index {0} is out of bounds of the {1} configs in {2}.",
				layerConfigIdx, layerMeta.layerPrefab.configurationCount, layerMeta.layerPath),
				gameObject);
		}

		TrackLayerMatrix.SkippedReason reason;

		// A failed cache lookup is logged with its matrix skip reason but does not stop the
		// method.
		if (!this.layerMeta.TryGetTrackLayerCache(parentNode.trackPrefabPath, out layerTrackCache, out reason))
		{
			string skipReasonDesc;
			if(reason == TrackLayerMatrix.SkippedReason.Unknown)
			{
				skipReasonDesc = "no reason";
			}
			else
			{
				skipReasonDesc = "being " + reason.ToString() + " in the matrix";
			}
			Debug.LogError(string.Format("Track layer is not marked 'used' for {0} with {1}. Layer: {2}, Theme: {3}.",
				skipReasonDesc, parentNode.trackPrefabPath, layerMeta.layerPath, themeContext));
		}

		// The view count is objects per configuration times iterations, e.g. 10 objects and 3
		// iterations give 30 view ids.
		trackViewCountSet(layerMeta.GetConfigCache(layerConfigIdx).orderedTrackObjectData.Count * layerTrackCache.iterations);
	}

	public virtual void ClearLayer()
	{
		// Views are returned before the counts are zeroed, because ReturnAllViewObjects exits
		// early once activeViewCount is 0.
		ReturnAllViewObjects();

		activeViewCountSet(0);
		trackViewCountSet(0);

		themeContext = null;
		layerMeta = null;

		themeContext = null;
	}

	/// <summary>
	/// Conditional, so calls compile away unless DEBUG_DESTROYITEMS is defined.
	/// </summary>
	[Conditional("DEBUG_DESTROYITEMS")]
	public void DebugLogDestroytems(string message, UnityEngine.Object context)
	{
		Debug.Log(message, context);
	}

	[Conditional("DEBUG_DESTROYITEMS")]
	public void DebugLogDestroytems(string message, int p_i)
	{
		if (views[p_i] != null)
		{
			Debug.Log(message, views[p_i].gameObject);
		}
		else
		{
			Debug.Log(message, GetDataForViewId(p_i).gameObject);
		}
	}

	public ITrackObjectData GetDataForViewId(int viewId)
	{
		TrackLayerMeta.ConfigCache config = layerMeta.GetConfigCache(layerConfigIdx);
		// The modulo maps a view id back to its object: with 10 objects, id 23 gives object 3.
		return config.orderedTrackObjectData[viewId % config.orderedTrackObjectData.Count];
	}

	public ITrackObjectTrackView GetTrackView(int viewId)
	{
		return views[viewId];
	}

	public bool IsTrackViewActive(int viewId)
	{
		return views[viewId] != null;
	}

	public void UpdateViewAssetsInRange(
		float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead,
		float p_halfDisableWidth, float p_disableAhead,
		TrackLayer.RangeType p_rangeType)
	{
		p_halfDisableWidth = Mathf.Min(p_rangeBehind, p_halfDisableWidth);
		p_disableAhead = Mathf.Min(p_rangeAhead, p_disableAhead);

		float undoDistanceForDynTrack;
		// Spline-based layer prefabs advance by their dynamic length per iteration; others use 1,
		// so their placement offset is scale * iteration.
		if (layerMeta.layerPrefab.isRefTrackDynamic)
		{
			undoDistanceForDynTrack = layerMeta.layerPrefab.dynamicLength;
		}
		else
		{
			undoDistanceForDynTrack = 1f;
		}

		var orderedTrackObjectData = layerMeta.GetConfigCache(layerConfigIdx).orderedTrackObjectData;
		int orderedTrackObjectDataCount = orderedTrackObjectData.Count;

		for(int p_iteration = 0; p_iteration < layerTrackCache.iterations; ++p_iteration)
		{
			for (int p_i = 0; p_i < orderedTrackObjectDataCount; ++p_i)
			{
				int viewId = p_iteration * orderedTrackObjectDataCount + p_i;

				var iData = orderedTrackObjectData[p_i];

				float localTravel;
				if (parentNode.isDynamicTrack)
				{
					// Example: scale 2, spline distance 5, per-iteration length 20, iteration 1
					// and travel 100 give 100 - 2 * (5 + 20) = 50. Static tracks ignore the
					// iteration and subtract the object's local z.
					localTravel = p_travelAtStartPoint -
						(layerTrackCache.scale * (iData.layerSplineDist + (undoDistanceForDynTrack * p_iteration)));
				}
				else
				{
					localTravel = p_travelAtStartPoint - iData.transform.localPosition.z;
				}

				bool isInRange = TrackLayer.IsInRange(iData, layerTrackCache.scale,
					localTravel, p_rangeBehind, p_rangeAhead, p_rangeType);
				// IsTrackViewDisabled can make an in-range object count as out of range.
				if (isInRange && IsTrackViewDisabled(iData, viewId, localTravel))
				{
					isInRange = false;
				}

				if (isInRange)
				{
					if (viewTokens[viewId] == null)
					{
						// TrackOptimiser throttles enabling and disabling, so a view may keep its
						// old state until a later update allows the change.
						if (SingletonMonoBehaviour<TrackOptimiser>.Instance.CanEnableThisFrame(iData))
						{
							ActivateView(iData, viewId, layerTrackCache.scale * p_iteration * undoDistanceForDynTrack);
						}
					}
				}
				else
				{
					if (viewTokens[viewId] != null)
					{
						if (SingletonMonoBehaviour<TrackOptimiser>.Instance.CanDisableThisFrame(iData))
						{
							DeactivateView(viewId);
						}
					}
				}

				// Only a live token whose object is active gets its assets updated; a token whose
				// object is gone is logged, naming the pool's parent when there is one.
				if (viewTokens[viewId] != null)
				{
					if(viewTokens[viewId].assetGameObject == null)
					{
						string msg = "View object is null when update tries to access it. " + viewTokens[viewId].name + " " +
							layerMeta.layerPath + " " + themeContext;

						Transform parent = null;
						if(viewTokens[viewId].sourcePool != null)
						{
							parent = viewTokens[viewId].sourcePool.parentTransform;
							if(parent)
							{
								msg += " uses asset pool " + parent.name;
							}
						}

						Debug.LogError(msg, gameObject);
					}
					else if(viewTokens[viewId].assetGameObject.activeSelf)
					{
						viewTokens[viewId].GetAsset<ITrackObjectTrackView>().UpdateAssetsInRange(localTravel, p_halfDisableWidth, p_disableAhead);
					}
				}
			}
		}
	}

	protected virtual bool IsTrackViewDisabled(ITrackObjectData data, int layerInstance, float localTravel)
	{
		return false;
	}

	private void ActivateView(ITrackObjectData data, int viewId, float placementOffset)
	{
		var viewType = TrackObjectTrackViewFactory.Instance.ViewTypeForData(data);

		AssetPool viewPool;

		// If the pool lookup fails the slot stays empty, so the next in-range update tries again.
		if (!serviceProvider.objectPools.TryGetAssetPool(viewType, out viewPool))
		{
			Debug.LogError(string.Format("Could not get asset pool for '{0}', for a '{1}' track object. In {2}",
				viewType.ToString(), data.name, layerMeta.layerPath), gameObject);
			return;
		}

		// Takes the token, parents it here, caches the view and activates it, then applies it to
		// the track before counting it and notifying TrackOptimiser.
		viewTokens[viewId] = viewPool.Take();
		viewTokens[viewId].assetTransform.parent = transform;
		views[viewId] = viewTokens[viewId].GetAsset<ITrackObjectTrackView>();
		viewTokens[viewId].assetGameObject.SetActive(true);
		views[viewId].OnAppliedToTrack(parentNode.trackInstance, serviceProvider, layerTrackCache, themeContext, data, placementOffset, float.MaxValue, layerTrackCache.scale);

		activeViewCountSet(activeViewCount+1);

		SingletonMonoBehaviour<TrackOptimiser>.Instance.OnTrackObjectEnabled(data);
	}

	public void DeactivateView(int viewId)
	{
		// Needs an active slot; both arrays are cleared only after the token has gone back to its
		// pool.
		SingletonMonoBehaviour<TrackOptimiser>.Instance.OnTrackObjectDisabled(views[viewId].iData);

		views[viewId].OnRemovalFromTrack();
		viewTokens[viewId].Return();

		viewTokens[viewId] = null;
		views[viewId] = null;

		activeViewCountSet(activeViewCount-1);
	}

	public void ReturnAllViewObjects()
	{
		if (activeViewCount == 0)
		{
			return;
		}

		// Only ids below trackViewCount are scanned, and the loop stops as soon as no active views
		// remain.
		for (int p_i = 0; p_i < trackViewCount; ++p_i)
		{
			if (views[p_i] != null)
			{
				DeactivateView(p_i);

				if (activeViewCount == 0)
				{
					break;
				}
			}
		}
	}

	public interface IViewOperation
	{
		bool ShouldSkipView(TrackNodeLayerMgr layerMgr, ITrackObjectData iData, int layerInstanceId);
		void OperateOnView(TrackNodeLayerMgr layerMgr, ITrackObjectData iData, int layerInstanceId);
	}

	public void OperateOnViewsInRange(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, TrackLayer.RangeType p_rangeType, IViewOperation operation)
	{
		var orderedTrackObjectData = layerMeta.GetConfigCache(layerConfigIdx).orderedTrackObjectData;
		int orderedTrackObjectDataCount = orderedTrackObjectData.Count;

		for(int p_iteration = 0; p_iteration < layerTrackCache.iterations; ++p_iteration)
		{
			for (int p_i = 0; p_i < orderedTrackObjectDataCount; ++p_i)
			{
				int layerInstanceId = p_iteration * orderedTrackObjectDataCount + p_i;

				var iData = orderedTrackObjectData[p_i];

				// ShouldSkipView is asked before any range work, using the same id as the view
				// slots.
				if (operation.ShouldSkipView(this, iData, layerInstanceId))
				{
					continue;
				}

				float localTravel;
				if (parentNode.isDynamicTrack)
				{
					// Here each iteration advances by the source layer's dynamic length, with no
					// fallback of 1 as in UpdateViewAssetsInRange.
					localTravel = p_travelAtStartPoint - 
						(layerTrackCache.scale * (iData.layerSplineDist + (layerTrackCache.sourceLayer.dynamicLength * p_iteration)));
				}
				else
				{
					localTravel = p_travelAtStartPoint - iData.transform.localPosition.z;
				}

				bool isInRange;

				// An active view answers the range test itself; an inactive one uses the data
				// range with no limit ahead, so an object any distance ahead still counts as in
				// range.
				if (views[layerInstanceId] != null)
				{
					isInRange = views[layerInstanceId].HasAssetsInRange(localTravel, p_rangeBehind, p_rangeAhead, p_rangeType);
				}
				else
				{
					isInRange = TrackLayer.IsInRange(iData, layerTrackCache.scale, localTravel, p_rangeBehind, float.MaxValue, p_rangeType);
				}

				if (isInRange)
				{
					operation.OperateOnView(this, iData, layerInstanceId);
				}
			}
		}
	}
}
