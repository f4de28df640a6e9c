/*
 * Drives the endless track through a state stack: init, load-level and play states are pushed with
 * their data from the controller's data asset. The coroutines here build the track builder and its
 * pools, and swap layer matrices and asset pools when the level changes, reporting progress from 0
 * to 1. Other helpers query the active tracks for start points and track views, and measure track
 * length behind and ahead of the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using EndlessTrack.Controller;
using BrivaRo.TalnoDex;
using UnityEngine;
using Debug = UnityEngine.Debug;
using ResourceMan;


public class TrackController : TrackControllerBase
{
	[SerializeField]
	private TrackControllerData m_Data;
	public TrackControllerData Data{ get{return m_Data;}}

	[SerializeField]
	private InitControllerState m_InitControllerState;
	[SerializeField]
	private TrackLevelState m_TrackLevelState;
	[SerializeField]
	private LoadLevelState m_LoadLevelState;

	/// <summary>
	/// Null while a load runs and until the first load finishes; LoadLevel compares against it to
	/// skip reloading the same level.
	/// </summary>
	private TrackLevelData m_LoadedLevel = null;
	public TrackLevelData LoadedLevel{ get{return m_LoadedLevel;}}

	[SerializeField]
	private TrackBuilder m_TrackBuilder = null;
	public TrackBuilder TrackBuilder { get { return m_TrackBuilder; } }

	// ----
	public void Initialise(TrackControllerData data)
	{
		m_Data = data;
	}

	public void StartInitController(TrackLevelData newLevel, Action<float> statusUpdater, Action postLoadLevel = null)
	{
		// postLoadLevel is optional, so the wrapper checks it for null before calling it.
		StateStack.PushState(InitControllerState.Create(this, m_Data.InitControllerStateData, newLevel, statusUpdater, () => {
			if (postLoadLevel != null) postLoadLevel();
		}));
	}

	public void StartLoadLevel(TrackLevelData newLevel, Action<float> statusUpdater, Action postLoadLevel = null){
		StateStack.PushState(LoadLevelState.Create(this, m_Data.LoadLevelStateData, newLevel, statusUpdater, postLoadLevel));
	}

	public void StartLevel(TrackLevelState.PlayerPosition playerPosition, TrackLevelData trackLevelData, int seed){
		StateStack.PushState(TrackLevelState.Create(this, m_Data.TrackLevelStateData, trackLevelData, seed, playerPosition, Data.MaxTrackLength));
	}

	/// <summary>
	/// Pops until the stack is empty, so every pushed state is removed.
	/// </summary>
	public void PopAllStates(){
		while (StateStack.Count > 0){
			StateStack.PopState();
		}
	}

	/// <summary>
	/// Finds the track view on the hit object or a parent. Invincible-hit receivers are told of the
	/// hit, and a view in a contiguous group has its whole group removed through the lane-item
	/// layer manager.
	/// </summary>
	public void SetTrackObjectToInactive(GameObject hitObject){
		ITrackObjectTrackView trackView = GameObject_GetInterfacesInChildren.GetInterfaceInParent<ITrackObjectTrackView>(hitObject);
		if (trackView != null){
			if (trackView is IInvincibleHitReceiver){
				(trackView as IInvincibleHitReceiver).OnInvincibleHit();
			}

			if (!String.IsNullOrEmpty(trackView.iData.contiguousGroup)){
				((GameTrackNodeLayerMgr)trackView.parentTrack.parentNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem)).DestroyContiguousGroup(trackView);
			}
		}else{
			MoonBug.LogError("Object isnt found in track view", Application.isEditor);
		}
	}



	public IEnumerator InitialiseTrackBuilder(Action<float> statusUpdater, YieldTimer yieldTimer){
		// Falls back to the shared default timer when none is given.
		yieldTimer = yieldTimer != null ? yieldTimer : FFUtils.DefaultYieldTimer;
			
		// Yields one frame before any work starts.
		yield return null;

		LoadThemeIndexes(Data.TrackPoolThemeContext);

		// Each call makes a new game object for the builder.
		m_TrackBuilder = new GameObject("Track Builder").AddComponent<TrackBuilder>();
		m_TrackBuilder.Initialise(Data.BuilderData, new GameTrackServiceProvider(this), Data.DefaultDecorationLevel);

		var buildPools = m_TrackBuilder.BuildTrackPools(Data.TrackPoolThemeContext, yieldTimer, (float prog) => statusUpdater(prog));
		// Pools are built over several frames; the timer is told after every resume.
		while (buildPools.MoveNext()) {
			yield return null;
			yieldTimer.ResumedFromYield();
		}
	}

	public IEnumerator LoadLevel(TrackLevelData newLevel, Action<float> statusUpdater, YieldTimer yieldTimer){
		yieldTimer = yieldTimer != null ? yieldTimer : FFUtils.DefaultYieldTimer;

		// The loaded level is cleared at the start, so it reads null for the whole load.
		var prevLevel = m_LoadedLevel;
		m_LoadedLevel = null;
		
		// Loading the same level again skips all matrix and pool work, but still runs the GC and
		// reports 1.
		if (newLevel != prevLevel) {
			List<IEnumerator> enumerators = new List<IEnumerator>();
			List<string> names = new List<string>();

			if(prevLevel != null) {
				// Unload progress is mapped into 0..0.1 of the overall status.
				var unloadMatrices = TrackBuilder.UnloadLayerMatricesForThemes(new ResourceMan.Context[]{ prevLevel.ThemeContext }, yieldTimer, (float p) => statusUpdater(p * 0.1f));
				while(unloadMatrices.MoveNext()) {
					yield return unloadMatrices.Current;
					yieldTimer.ResumedFromYield();
				}
				// This enumerator has already been driven to its end above.
				enumerators.Add(unloadMatrices);
				names.Add("Unload Matrices" + prevLevel.ThemeContext);
			}

			LoadThemeIndexes(newLevel.ThemeContext);

			// Load the layer matricies
			var matrixContext = new ResourceMan.Context[] { newLevel.ThemeContext };
			// Progress bands are 0.1..0.8 for matrices, 0.8..0.9 for pool updates and 0.9..1.0 for
			// pool init; matrix progress 0.5 reports 0.1 + 0.35 = 0.45.
			var layerMatrix = TrackBuilder.LoadLayerMatricesForThemes (matrixContext, Data.MaxTrackLength, Data.MaxTrackLength, Data.AssetRequirementOversampling, yieldTimer, (float prog) => statusUpdater(0.1f + (prog * 0.7f)));

			enumerators.Add(layerMatrix);
			names.Add("load LayerMatricies" + newLevel.ThemeContext);

			var poolUpdates = TrackBuilder.UpdateAssetPoolsForThemes(matrixContext, true, true, Data.AssetPoolMultiplier, Data.ObjectPoolMultiplier, false, yieldTimer, (float prog) => statusUpdater(0.8f + (prog * 0.1f)));
			enumerators.Add(poolUpdates);
			names.Add("update pools");
			
			var poolInit = TrackBuilder.InitialisePoolObjects (Data.AssetPresentationPosition, false, yieldTimer, (float prog) => statusUpdater(0.9f + (prog * 0.1f)));
			enumerators.Add(poolInit);
			names.Add("initialise pool objects");
			
			
			
			
			// Steps run strictly in list order, each finishing across frames before the next
			// starts, so pools are updated only after matrices load and initialised only after
			// that.
			for (int i=0; i<enumerators.Count; i++){
				Stopwatch cpuTimer = new Stopwatch();
			 	Stopwatch timeTimer = new Stopwatch();
				int startFrame = Time.frameCount;
				int yields = 0;

				// Time execution inside a MoveNext()
				timeTimer.Start();
				cpuTimer.Start();
				// The CPU stopwatch pauses across each yield, so it counts only time inside
				// MoveNext, while the other stopwatch counts wall time.
				while (enumerators[i].MoveNext()) {
					cpuTimer.Stop();
					yield return enumerators[i].Current;
					yieldTimer.ResumedFromYield();
					yields++;
					cpuTimer.Start();
				}
				cpuTimer.Stop();
				timeTimer.Stop();

				int elapsedFrames = Time.frameCount - startFrame;
			}
		}

		// Set only after every step has finished.
		m_LoadedLevel = newLevel;

		// run the GC
		System.GC.Collect();

		statusUpdater(1.0f);
	}
	
	private void LoadThemeIndexes(ResourceMan.Context themeCtx){
		// Loads each theme index in the context only when it isn't loaded yet, so loaded themes
		// are not loaded again.
		for (int i = 0, imax = themeCtx.count; i < imax; i++) {
			if(!ResMan.Instance.IsThemeLoaded(themeCtx[i])) {
				ResMan.Instance.LoadThemeIndex(themeCtx[i]);
			}
		}	
	}

	/// <summary>
	/// Gathers start objects from every active track, inactive children included, and picks one at
	/// random with equal odds; returns null when there are none.
	/// </summary>
	public StartObjectTrackView SelectRandomStartPoint(){
		List<StartObjectTrackView> results = new List<StartObjectTrackView>();
		for (int i = 0; i < TrackBuilder.activeTracks.Count; i++){
			results.AddRange(TrackBuilder.activeTracks[i].GetComponentsInChildren<StartObjectTrackView>(true));
		}
		if (results.Count > 0){
			return results[UnityEngine.Random.Range(0, results.Count)];
		}
		return null;
	}

	/// <summary>
	/// Inactive children are included as well.
	/// </summary>
	public List<T> GetTrackViewsInActiveTracks<T>() where T : Component, ITrackObjectTrackView{
		List<T> results = new List<T>();
		for (int i = 0; i < TrackBuilder.activeTracks.Count; i++){
			results.AddRange(TrackBuilder.activeTracks[i].GetComponentsInChildren<T>(true));
		}
		return results;
	}

	/// <summary>
	/// Travelled fraction of the current node times its length, plus the full length of every
	/// ancestor: 0.25 of a 200-unit node with two 100-unit parents gives 250.
	/// </summary>
	public float FindLengthFromPlayerToStartOfActiveTracks(){
		var playerOnTrack = TrackBuilder.currentNode.GetApproximateTravelInTrack(PlayerController.Instance.m_MiderelTransform.position);
		float length = TrackBuilder.currentNode.GetApproxLength()*playerOnTrack;
		for (TrackNode rr = TrackBuilder.currentNode.parentNode; rr != null; rr=rr.parentNode){
			length += rr.GetApproxLength();
		}
		return length;
	}

	/// <summary>
	/// Remaining fraction of the current node plus every node down a single child chain; at a
	/// branch only the child GetAnyChildNode returns is counted.
	/// </summary>
	public float FindLengthFromPlayerToEndOfActiveTracks(){
		var playerOnTrack = TrackBuilder.currentNode.GetApproximateTravelInTrack(PlayerController.Instance.m_MiderelTransform.position);
		float length = TrackBuilder.currentNode.GetApproxLength()*(1-playerOnTrack);
		for (TrackNode rr = TrackBuilder.currentNode.GetAnyChildNode(); rr != null; rr=rr.GetAnyChildNode()){
			length += rr.GetApproxLength();
		}
		return length;
	}
}
