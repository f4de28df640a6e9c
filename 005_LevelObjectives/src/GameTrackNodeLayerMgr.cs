using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;

	/// <summary>
	/// This class holds onto the track building state and info required to represent it's game data.
	/// Creation, loading, editing of track layers is handled by the superclass but extended here for cases
	/// where gameplay specific information requires storing and processing at runtime that an editor may not need or be able to handle.
	/// </summary>
   
	public class GameTrackNodeLayerMgr : TrackNodeLayerMgr
	{

		// Includes space for contiguous objects that may require this many entries.
		[SerializeField]
		protected ViewState[] viewStates = new ViewState[1024];

		public override void SetLayer(TrackLayerMeta layerMetaRef, ResourceMan.Context contextRef, int forceSetConfigurationId=-1)
		{
			base.SetLayer(layerMetaRef, contextRef, forceSetConfigurationId);
		}//SetLayer

		public override void ClearLayer()
		{
			// View states are cleared before the base clears the layer, while trackViewCount still
			// reflects the old layer.
			ResetViewStates();

			base.ClearLayer();
		}//ClearLayer

		public virtual void ResetViewStates()
		{
			for (int i = 0; i < trackViewCount; i++)
			{
				viewStates[i] = default(ViewState);
			}//for
		}//ResetViewStates

		public ViewState GetTrackViewState(int iterationIdx)
		{
			return viewStates[iterationIdx];
		}//GetTrackViewState

		public void SetTrackViewState(int viewIdx, ViewState viewState)
		{
			viewStates[viewIdx] = viewState;
		}//SetTrackViewState

		protected override bool IsTrackViewDisabled(ITrackObjectData trackObjectDataRef, int iterationIdx, float trackPositionRef)
		{
			// A view marked Destroyed stays disabled whatever the base logic decides.
			if ((GetTrackViewState(iterationIdx) & ViewState.Destroyed) == ViewState.Destroyed)
			{
				return true;
			}//if

			return base.IsTrackViewDisabled(trackObjectDataRef, iterationIdx, trackPositionRef);
		}//IsTrackViewDisabled

		/// <summary>
		/// This method destroys a contiguous group ensuring the group member never activates on a fresh game mgr activation.
		/// </summary>
		public void DestroyContiguousGroup(string groupName)
		{
			// A null or empty group name is a no-op.
			if (string.IsNullOrEmpty(groupName))
			{
				return;
			}//if

			int iterationIdx;
			int i;
			int e;
			var configCache = layerMeta.GetConfigCache(layerConfigIdx);

			List<int> indexes = configCache.GetDataIndexesForGroup(groupName);
			for (i = 0; i < indexes.Count; i++)
			{
				for (e = 0; e < layerTrackCache.iterations; e++)
				{
					// For example, with 10 objects per iteration, object 3 in iteration 2 has
					// index 23.
					iterationIdx = (e * configCache.orderedTrackObjectData.Count) + indexes[i];
					// Already-destroyed entries are skipped, so calling this again is harmless.
					if ((viewStates[iterationIdx] & ViewState.Destroyed) != ViewState.Destroyed)
					{
						viewStates[iterationIdx] |= ViewState.Destroyed;

						if (views[iterationIdx] != null)
						{
							DeactivateView(iterationIdx);
						}//if
					}//if
				}//for
			}//for
		}//DestroyContiguousGroup

		public void DestroyContiguousGroup(ITrackObjectTrackView viewRef)
		{
			// Only the group's root view triggers this. Child views and views without a group
			// return immediately.
			if (viewRef == null || viewRef.iData == null || viewRef.iData.contiguousChild || string.IsNullOrEmpty(viewRef.iData.contiguousGroup))
			{
				return;
			}//if

			int iterationIdx;
			int i;
			int e;
			var configCache = layerMeta.GetConfigCache(layerConfigIdx);

			List<int> indexes = configCache.GetDataIndexesForGroup(viewRef.iData.contiguousGroup);
			for (e = 0; e < indexes.Count; e++)
			{
				for (i = 0; i < layerTrackCache.iterations; i++)
				{
					iterationIdx = (i * configCache.orderedTrackObjectData.Count) + indexes[e];
					if ((viewStates[iterationIdx] & ViewState.Destroyed) != ViewState.Destroyed)
					{
						if (views[iterationIdx] == null)
						{
							viewStates[iterationIdx] |= ViewState.Destroyed;
						}//if
						else if (views[iterationIdx] != viewRef)
						{
							viewStates[iterationIdx] |= ViewState.Destroyed;

							DeactivateView(iterationIdx);
						}//else if
					}//if
				}//for
			}//for
		}//DestroyContiguousGroup

	}// GameTrackNodeLayerMgr
