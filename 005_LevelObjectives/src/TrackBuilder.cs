using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using ResourceMan;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
#if (UNITY_IPHONE || UNITY_ANDROID || UNITY_TVOS) || VERSION_CHECK_3_2_OR_NEWER
using UnityEngine.Analytics;
#endif

public class TrackBuilder : MonoBehaviour
{
	private TrackBuilderData _data;
	private DecorationLevel _decorationLevel;
	private TrackServiceProvider _serviceProvider;

	private Dictionary<string, TrackNodePool> _trackPrefabPoolLookup;
	
	public TrackBuilderData data                            { get { return _data;             } private set { _data = value; } }
	public DecorationLevel decorationLevel                  { get { return _decorationLevel;  } private set { _decorationLevel = value; } }
	public TrackServiceProvider serviceProvider             { get { return _serviceProvider;  } private set { _serviceProvider = value; } }

	[SerializeField] [Header("Track Placement & Management")] private TrackNode m_CurrentNode = null;
	[SerializeField] [HideInInspector] private Transform _trackPoolGroup;
	[HideInInspector] [SerializeField] private Transform _activePooledTrackGroup;
	
	public TrackNode currentNode                            { get { return m_CurrentNode;     } set { m_CurrentNode = value; } }
	public Transform trackPoolsGroup                        { get { if (_trackPoolGroup == null) { _trackPoolGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "Track Pools"); _trackPoolGroup.gameObject.SetActive(false); } return _trackPoolGroup; } }
	public Transform activePooledTrackGroup                 { get { if (_activePooledTrackGroup == null) { _activePooledTrackGroup = Transform_FindOrCreateChildTransform.FindOrCreateChildTransform(transform, "Active Tracks"); } return _activePooledTrackGroup; } }

	public List<TrackNode> activeTracks = new List<TrackNode>();
	public List<TrackNodePool> trackPools = new List<TrackNodePool>();
	private List<TrackNode> _tempTipsList = new List<TrackNode>(16);
	
	[SerializeField] private ResourceMan.Context[] loadedAssetThemes;

	public ThemedLayerMatrices themedLayerMatrices;
	
	[Header ( "Asset & Object pools" )]				public PooledAssetProvider layerAssetPools;
	public ObjectPoolGroup layerObjectPools;
	
	private float _maxTrackViewRange;
	private float _maxAssetRange;

	public bool debugAutoGrowAssetPools;

	public void Initialise(TrackBuilderData data, TrackServiceProvider serviceProvider, DecorationLevel decorationLevel)
	{
		this.data = data;
		this.serviceProvider = serviceProvider;
		this.decorationLevel = decorationLevel;
	}

	public IEnumerator BuildAll(ResourceMan.Context initWithTheme, IList<ResourceMan.Context> allPossibleThemes, 
		float viewWidth, float viewHeight, float eviewWidth, float eviewHeight, float maxGrabRadius, 
		Vector3 camPosition, bool bDestroyTrackPools, bool bRunValidation, YieldTimer yieldTimer, Action<float> progressDelegate = null)
	{
		List<IEnumerator> buildSequence = new List<IEnumerator>();
		List<string> buildSequenceNames = new List<string>();

		if (serviceProvider == null)
		{
			Debug.LogError ( "!!!! SERVICE PROVIDER IS NULL : THERE WILL BE ISSUES !!!!" );
		}
		
		if ( progressDelegate != null )
		{
			progressDelegate(0.0f);
		}
		
		// Create the pools
		buildSequence.Add ( BuildTrackPools ( initWithTheme, yieldTimer,  p => {
			if ( progressDelegate != null )
			{
				progressDelegate(p);
			}
		}) );
		buildSequenceNames.Add("Building track track pools");
		
		buildSequence.Add ( LoadLayerMatricesForThemes ( allPossibleThemes, 
			viewWidth, viewHeight, maxGrabRadius, yieldTimer, p =>
		{
			if (progressDelegate != null)
				progressDelegate(p);
		}) );
		buildSequenceNames.Add("Build track asset matrices");
		
		buildSequence.Add ( UpdateAssetPoolsForThemes(
			allPossibleThemes, true, true, eviewWidth, eviewHeight, bRunValidation, yieldTimer, 
			p =>
		{
			if (progressDelegate != null)
				progressDelegate(p);
		}));
		buildSequenceNames.Add("Building track pools for themes");
		
		buildSequence.Add ( this.InitialisePoolObjects(camPosition, bDestroyTrackPools, yieldTimer, p =>
		{
			if (progressDelegate != null)
				progressDelegate(p);
		}));
		buildSequenceNames.Add("Building track pool instances");

		// Execute the builds
		for (int i = 0; i < buildSequence.Count; i++)
		{
			Stopwatch stopwatch = new Stopwatch();
			
			stopwatch.Start();
			while ( buildSequence[i].MoveNext() )
			{
				stopwatch.Stop();
				yieldTimer.ForceYield();
				yield return buildSequence[i].Current;
				yieldTimer.ResumedFromYield();
				stopwatch.Start();
			}
		}
		
		if (bRunValidation)
		{
			this.themedLayerMatrices.RunValidation();
		}
		
		GC.Collect();
		
		if ( progressDelegate != null )
		{
			progressDelegate(1.0f);
		}
	}

	private IEnumerator UnloadUnusedAssetsAndCollect(YieldTimer yieldTimer, Action<float> progressDelegate)
	{
		Resources.UnloadUnusedAssets();
		
		yieldTimer.ForceYield();
		yield return new WaitForSeconds(0);
		yieldTimer.ResumedFromYield();
		
		GC.Collect();
		
		float startTime = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup - startTime < 0.2f)
		{
			if (progressDelegate != null)
			{
				progressDelegate(Mathf.Min(Time.realtimeSinceStartup - startTime, 0.2f) / 0.2f);
			}
			
			yieldTimer.ForceYield();
			yield return new WaitForSeconds(0);
			yieldTimer.ResumedFromYield();
		}
	}

	public int loadedAssetThemesCount
	{
		get { return loadedAssetThemes != null ? loadedAssetThemes.Length : 0; }
	}
	
	public ResourceMan.Context GetLoadedAssetTheme(int idx)
	{
		return loadedAssetThemes[idx];
	}
	
	public bool IsAssetThemeLoaded(ResourceMan.Context theme)
	{
		if (loadedAssetThemes != null)
		{
			for (int i = 0; i < loadedAssetThemes.Length; i++)
			{
				if (loadedAssetThemes[i].Equals(theme))
				{
					return true;
				}
			}
		}
		return false;
	}

	public IEnumerator UpdateAssetPoolsForThemes(IList<ResourceMan.Context> themes, bool bAddThemesUpdateCount, bool bDestroyOldPools, float viewWidth, float viewHeight, bool bRunValidation, YieldTimer yieldTimer, Action<float> progressDelegate = null)
	{
		List<ResourceMan.Context> verifiedThemes = new List<Context>();
		if (loadedAssetThemes != null)
		{
			for (int i = 0; i < loadedAssetThemes.Length; i++)
			{
				bool isPresentInNewSet = false;
				for (int j = 0; j < themes.Count; j++)
				{
					if (loadedAssetThemes[i].Equals(themes[j]))
					{
						isPresentInNewSet = true;
						break;
					}
				}
				
				if (isPresentInNewSet)
				{
					verifiedThemes.Add(loadedAssetThemes[i]);
				}
			}
		}

		loadedAssetThemes = verifiedThemes.ToArray();
		
		List<IEnumerator> buildSequence = new List<IEnumerator>();
		List<string> buildSequenceNames = new List<string>();

		{
			IEnumerator routine = UpdatePoolTargetInstanceCounts(themes, bAddThemesUpdateCount, viewWidth, viewHeight, bRunValidation, yieldTimer, p =>
			{
				if ( progressDelegate != null )
				{
					progressDelegate(p);
				}
			});
			
			buildSequence.Add ( routine );
			buildSequenceNames.Add("UpdatePoolTargetInstanceCounts(...)");
		}
		
		{
			IEnumerator routine = this.UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Destroy, yieldTimer, p =>
			{
				if ( progressDelegate != null )
				{
					progressDelegate(p);
				}
			});
			
			buildSequence.Add ( routine );
			buildSequenceNames.Add("UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Destroy, ...)");
		}
		
		if ( bDestroyOldPools )
		{
			buildSequence.Add ( this.UnloadUnusedAssetsAndCollect ( yieldTimer, p =>
			{
				if ( progressDelegate != null )
				{
					progressDelegate(p);
				}
			}));
			buildSequenceNames.Add("UpdateTrackPoolTargetInstanceCounts(...)");
		}
		
		{
			IEnumerator routine = this.UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Add, yieldTimer, p =>
			{
				if ( progressDelegate != null )
				{
					progressDelegate(p);
				}
			});
			
			buildSequence.Add ( routine );
			buildSequenceNames.Add("UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType.Add, ...)");
		}

		// Execute the builds
		for (int i = 0; i < buildSequence.Count; i++)
		{
			Stopwatch stopwatch = new Stopwatch();
			
			stopwatch.Start();
			while ( buildSequence[i].MoveNext() )
			{
				stopwatch.Stop();
				yieldTimer.ForceYield();
				yield return buildSequence[i].Current;
				yieldTimer.ResumedFromYield();
				stopwatch.Start();
			}
		}
		
		loadedAssetThemes = themes.ToArray();

		if ( progressDelegate != null )
		{
			progressDelegate(1.0f);
		}
	}
	
	public void DestroyAll()
	{
		CullActiveTracks();
		DestroyTrackPool();
		DestroyTrackLayerMatrices();
		DestroyAllPools();
	}
	
	public IEnumerator LoadLayerMatricesForThemes(IList<ResourceMan.Context> themes, 
		float viewWidth, float viewHeight, float maxGrabRadius,
		YieldTimer yieldTimer, Action<float> progressDelegate = null)
	{
		float startTime = Time.realtimeSinceStartup;
		
		int buildStageIdx = 0;
		
		if (this.themedLayerMatrices == null)
		{
			this.themedLayerMatrices = new GameObject("Built Track Asset Matrices").AddComponent<ThemedLayerMatrices>();
			this.themedLayerMatrices.transform.parent = this.transform;
			this.themedLayerMatrices.gameObject.SetActive(false);
			this.themedLayerMatrices.Initialise( this.decorationLevel, this.data.laneitemMatrixPath, this.data.boostLayerMatrixPath, this.data.baseMeshMatrixPath, this.data.decorationMatrixPath);
		}
		
		// Populate the "Asset Matrices Group"
		IEnumerator routine = this.themedLayerMatrices.LoadLayerMatricesForThemes(themes, _trackPrefabPoolLookup, yieldTimer, p =>
		{
			if (progressDelegate != null)
				progressDelegate((buildStageIdx + p) / 2.0f);
		});
		
		while (routine.MoveNext())
		{
			yield return routine.Current;
			yieldTimer.ResumedFromYield();
		}
		buildStageIdx++;
		
		startTime = Time.realtimeSinceStartup;
		
		maxTrackViewRange = viewWidth;
		maxAssetRange     = maxGrabRadius;
		
		// Generate the pool requirements
		routine = this.themedLayerMatrices.BuildPoolRequirements(viewWidth, maxGrabRadius, viewWidth  * (1.0f / (float)buildStageIdx) ,  yieldTimer, p =>
		{
			if (progressDelegate != null)
				progressDelegate((buildStageIdx + p) / 2.0f);
		});
		
		while (routine.MoveNext())
		{
			yield return routine.Current;
			yieldTimer.ResumedFromYield();
		}
	}
	
	public IEnumerator UnloadLayerMatricesForThemes(IList<ResourceMan.Context> themes, YieldTimer yieldTimer, Action<float> progressDelegate = null)
	{
		IEnumerator routine = themedLayerMatrices.UnloadLayerMatricesForThemes(themes, yieldTimer, progressDelegate);
		
		while (routine.MoveNext())
		{
			if (yieldTimer.ShouldYield())
			{
				yield return new WaitForSeconds(0);
				yieldTimer.ResumedFromYield();
			}
		}
	}
	
	public void DestroyTrackLayerMatrices()
	{
		this.DestroyThemedTrackLayerMatrices();
	}
	
	public void DestroyThemedTrackLayerMatrices()
	{
		if (this.themedLayerMatrices != null)
		{
			DestroyImmediate(this.themedLayerMatrices.gameObject);
		}
	}
	
	public IEnumerator UpdatePoolTargetInstanceCounts(IList<ResourceMan.Context> themes,
		bool bAddThemesUpdateCount,
		float viewWidth, float viewHeight, bool bRunValidation,
		YieldTimer yieldTimer, Action<float> progressDelegate)
	{
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		
		if (layerAssetPools == null)
		{
			layerAssetPools = new GameObject("Track Asset Pools").AddComponent<PooledAssetProvider>();
			layerAssetPools.debugAutoGrowAssetPools = debugAutoGrowAssetPools;
			layerAssetPools.transform.parent = this.transform;
			layerAssetPools.gameObject.SetActive(false);
			
			serviceProvider.themedAssetProvider = layerAssetPools;
		}
		else
		{
			layerAssetPools.ResetAllTargetInstances();
		}
		
		for (int i = 0; i < themes.Count; i++)
		{
			ResourceMan.Context theme = themes[i];
			
			List<TrackLayerMatrix> trackLayerMatrices = themedLayerMatrices.GetAllMatricesWithContext(theme);
			
			if (trackLayerMatrices.Count == 0)
			{
				continue;
			}
			
			Dictionary<string, AssetRequirement> assetRequirements = TrackLayerMatrix.CombineAssetRequirements(trackLayerMatrices);
			
			for (int c = 0; c < theme.count; c++)
			{
				TrackAssetPoolGroup themedPoolGroup;
				if ( !layerAssetPools.TryGetAssetPoolGroup( theme[c], out themedPoolGroup))
				{
					layerAssetPools.CreatePoolGroup(theme[c]);
				}
			}
			
			int progressIteration = 0;
			float progress = 0f;
			
			foreach (KeyValuePair<string, AssetRequirement> req in assetRequirements)
			{
				progressIteration++;
				progress = progressIteration / (float)assetRequirements.Count;
				AssetRequirement requirement = req.Value;

				if (string.IsNullOrEmpty(requirement.assetPath))
				{
					continue;
				}
				
				AssetPool matchOrCulled = null;
				
				IEnumerator request = this.layerAssetPools.AddAssetPool(theme, requirement.assetPath, bRunValidation, yieldTimer, p =>
				{
					if ( matchOrCulled == null && p is AssetPool )
					{
						matchOrCulled = p as AssetPool;
					}
				});
				
				while (request.MoveNext())
				{
					if ( yieldTimer.ShouldYield())
					{
						stopwatch.Stop();
						yield return request.Current;
						yieldTimer.ResumedFromYield();
						stopwatch.Start();
					}
				}
				
				if ( matchOrCulled != null)
				{
					if ( debugAutoGrowAssetPools )
						matchOrCulled.targetInstanceCount = 1;
					else
						matchOrCulled.targetInstanceCount = Mathf.Max(matchOrCulled.targetInstanceCount, Mathf.CeilToInt(  requirement.maxInstances));				
				}

				if ( progressDelegate != null )
				{
					progressDelegate( (i + progress + progress) / themes.Count / 2f );
				}
				
				if ( yieldTimer.ShouldYield() )
				{
					stopwatch.Stop();
					yield return new WaitForSeconds(0);
					yieldTimer.ResumedFromYield();
					stopwatch.Start();
				}
			}
		}
		
		stopwatch.Reset();
		stopwatch.Start();

		if (layerObjectPools == null)
		{
			layerObjectPools = new GameObject("Track Pool Objects").AddComponent<ObjectPoolGroup>();
			layerObjectPools.transform.parent = this.transform;
			layerObjectPools.gameObject.SetActive(false);

			serviceProvider.objectPools = layerObjectPools;
		}
		else if (bAddThemesUpdateCount)
		{
			layerObjectPools.ResetAllTargetInstances();
		}

		for (int i = 0; i < themes.Count; i++)
		{
			ResourceMan.Context theme = themes[i];

			List<TrackLayerMatrix> trackLayerMatrices = themedLayerMatrices.GetAllMatricesWithContext(theme);
			
			if (trackLayerMatrices.Count == 0)
			{
				continue;
			}
			
			Dictionary<System.Type, TypeRequirement> typeRequirements = TrackLayerMatrix.CombineTypeRequirements(trackLayerMatrices);

			int progressIteration = 0;
			float progress = 0f;
			foreach (KeyValuePair<System.Type, TypeRequirement> req in typeRequirements)
			{
				progressIteration++;
				progress = progressIteration / (float)typeRequirements.Count;
				TypeRequirement requirement = req.Value;

				AssetPool pool;

				if (!layerObjectPools.TryGetAssetPool( requirement.type, out pool ) )
				{
					GameObject toPool = new GameObject(requirement.type.ToString());

					Component component = ( toPool.AddComponent( requirement.type ) );

					pool = layerObjectPools.AddAssetPool(req.Key, component, 0);
					
					toPool.transform.parent = pool.parentTransform;
					pool.parentTransform.gameObject.SetActive(false);
				}
				
				pool.targetInstanceCount = Mathf.Max(pool.targetInstanceCount, Mathf.CeilToInt( requirement.maxInstances));
			
				if (progressDelegate != null)
				{
					progressDelegate( (i + progress + progress) / themes.Count / 2f );
				}
				
				if (yieldTimer.ShouldYield())
				{
					stopwatch.Stop();
					yield return new WaitForSeconds(0);
					yieldTimer.ResumedFromYield();
					stopwatch.Start();
				}
			}
		}
	}
	
	public IEnumerator InitialisePoolObjects(Vector3 centerPointWOrldPos, bool bPoolTrackPrefabs,
		YieldTimer yieldTimer, Action < float > progressDelegate = null )
	{
		int i = 0;
		int j = 0;

		int iterHighres = this.layerAssetPools.themedPoolCount;   

		List < AssetToken > activeList = new List < AssetToken > ( );
		
		// Order the pool groups by descending number of unique pools so the biggest groups instantiate first
		TrackAssetPoolGroup[] poolgroups = this.layerAssetPools.GetThemedPoolGroups ( ).OrderByDescending(o => o.GetUniquePoolsCount()).ToArray();
		
		Camera activeCam = new GameObject("Pool Warmup Camera").AddComponent<Camera>();
		activeCam.transform.position = centerPointWOrldPos;
		activeCam.depth = -1000f;
		activeCam.nearClipPlane = 0.0001f;
		activeCam.farClipPlane = 10000f;
		
		for ( j = 0 ; j < poolgroups.Length ; j++ )
		{
			Stopwatch stopwatchPooling = new Stopwatch ( );
			
			stopwatchPooling.Start ( );
			
			TrackAssetPoolGroup currPoolGroup = poolgroups[ j ];
			
			int iterActive = 0;
			int iterTotal  = currPoolGroup.GetUniquePoolsCount();
			
			Dictionary<string, AssetPool>.Enumerator assetPoolsEnumerator =	currPoolGroup.GetUniquePoolsEnumerator();
			
			// Get a list of active loaders in scene after every pool item is activated
			while(assetPoolsEnumerator.MoveNext()) 
			{
				List<ILoadPresentMessages> tokensPresenting = new List<ILoadPresentMessages>();
				 
				activeList.Clear();
				AssetPool pool = assetPoolsEnumerator.Current.Value;
				List<GameObject> assetObjects = new List<GameObject>();
				
				// Get every single last asset object active in scene
				while(pool.freeInstances > 0)
				{
					AssetToken token = pool.Take();
					activeList.Add(token);
					token.assetTransform.parent = null;
					token.assetGameObject.SetActive(true);
					assetObjects.Add(token.assetGameObject);
				}
				
				// Run the post-init routines
				for (int u = 0; u < assetObjects.Count; u++)
				{
					GameObject assetObject = assetObjects[u];
					assetObject.transform.position = activeCam.transform.TransformPoint(new Vector3(0, 0, 50));
					
					List<ILoadPresentMessages> tokensLoadPresent = GameObject_GetInterfacesInChildren.GetInterfaces<ILoadPresentMessages>(assetObject);
					for (int v = 0; v < tokensLoadPresent.Count; v++)
					{
						tokensLoadPresent[v].OnWillPresentForLoad();
					}
					tokensPresenting.AddRange(tokensLoadPresent);

					if ( yieldTimer.ShouldYield () )
					{
						stopwatchPooling.Stop ( );
						yield return new WaitForSeconds(0);
						yieldTimer.ResumedFromYield ( );
						stopwatchPooling.Start ( );
					}
				}
				
				if ( progressDelegate != null )
				{
					progressDelegate( ( i + (float) ++iterActive / (float) iterTotal ) / (float) iterHighres );
				}
				
				if ( bPoolTrackPrefabs || yieldTimer.ShouldYield () )
				{
					int lyingFrame = Time.frameCount;
					
					yieldTimer.ForceYield ( );
					stopwatchPooling.Stop ( );
					
					yield return 0;
					
					yieldTimer.ResumedFromYield ( );
					stopwatchPooling.Start ( );
					
					if ( lyingFrame == Time.frameCount )
					{
						DebugUtil.LogError ( "!! Frame hold was not applied !!", null );
					}
				}
				
				for (int u = 0; u < tokensPresenting.Count; u++)
				{
					tokensPresenting[u].OnDidPresentForLoad();
				}
				
				for ( int t = 0 ; t < activeList.Count ; t++ )
				{	
					AssetToken active = activeList[t];
					
					active.assetGameObject.SetActive ( false );
					active.Return ( );
					
					if ( yieldTimer.ShouldYield () )
					{
						stopwatchPooling.Stop ( );
						yield return new WaitForSeconds(0);
						yieldTimer.ResumedFromYield ( );
						stopwatchPooling.Start ( );
					}
				}
			}
			
			currPoolGroup.ResetHighWatermarkUsage (  );
			
			if ( progressDelegate != null )
			{
				progressDelegate( (float) ++i / (float) iterHighres );
			}
		}
		
		Destroy(activeCam.gameObject);
	}

	public void DestroyAllPools()
	{
		if (layerAssetPools)
		{
			DestroyImmediate(layerAssetPools.gameObject);
			layerAssetPools = null;
		}
		
		loadedAssetThemes = null;
		
		if (layerObjectPools)
		{
			DestroyImmediate(layerObjectPools.gameObject);
			layerObjectPools = null;
		}
	}

	public IEnumerator UpdatePoolActualInstanceCounts(TrackAssetPoolGroup.UpdateType updateType, YieldTimer yieldTimer, Action < float > progressDelegate = null )
	{
		// Update the object pools then the asset pools
		IEnumerator routine = layerObjectPools.UpdateInstanceCounts(yieldTimer, p =>
		{
			if ( progressDelegate != null )
			{
				progressDelegate ( p );
			}
		});

		while(routine.MoveNext())
		{
			if ( yieldTimer.ShouldYield())
			{
				yield return routine.Current;
				yieldTimer.ResumedFromYield();
			}
		}

		routine = layerAssetPools.UpdatePoolInstanceCounts( updateType, yieldTimer, p =>
		{
			if ( progressDelegate != null )
			{
				progressDelegate ( p );
			}
		});
		
		while(routine.MoveNext())
		{
			if ( yieldTimer.ShouldYield())
			{
				yield return routine.Current;
				yieldTimer.ResumedFromYield();
			}
		}
	}
	
	public IEnumerator BuildTrackPools(ResourceMan.Context context, YieldTimer yieldTimer, Action < float > progressDelegate = null )
	{
		TrackSet trackSet = data.trackSet;
		
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale    = Vector3.one;
		
		data.RunValidation();
		
		int totalNonDuplicates = 0;
		
		for (int i = 0; i < trackSet.entries.Count; i++)
		{
			TrackPrefabInfo info = trackSet.entries[i];
						
			if (info.instances == 0)
			{
				continue;
			}
			
			totalNonDuplicates++;
		}
		
		int readyItems = 0;
		
		for (int i = 0; i < trackSet.entries.Count; i++)
		{
			TrackPrefabInfo info = trackSet.entries[i];
			
			if ( info.instances == 0 )
			{
				continue;
			}
						
			TrackNodePool trackNodePool = new GameObject("Pool [" + ResourceMan.ResMan.PrettyAssetName(info.trackPrefabPath) + "]").AddComponent<TrackNodePool>();
			trackNodePool.Initialise(this.serviceProvider, info);
			trackNodePool.transform.parent = trackPoolsGroup;
			trackPools.Add(trackNodePool);

			IEnumerator warmRoutine = progressDelegate == null 
				? trackNodePool.WarmPools ( context, yieldTimer ) 
				: trackNodePool.WarmPools ( context, yieldTimer, p =>
				{
					progressDelegate((readyItems + p) / totalNonDuplicates);
				} );

			while (warmRoutine.MoveNext())
			{
				if (yieldTimer.ShouldYield())
				{
					yield return warmRoutine.Current;
					yieldTimer.ResumedFromYield();
				}
			}

			readyItems++;

		}
		
		CreateTrackPoolDictionary();
	}
	
	public void DestroyTrackPool()
	{
		DestroyImmediate(trackPoolsGroup.gameObject);
		trackPools.Clear();
		_trackPrefabPoolLookup = null;
	}

	private void CreateTrackPoolDictionary()
	{
		_trackPrefabPoolLookup = new Dictionary<string, TrackNodePool>(trackPools.Count);

		for (int i = 0; i < trackPools.Count; i++)
		{
			_trackPrefabPoolLookup.Add(trackPools[i].trackPrefabInfo.trackPrefabPath, trackPools[i]);
		}
	}
	
	[Conditional("UNITY_EDITOR")]
	public static void ContextLostCheck (object inCtx)
	{
		if ( inCtx == null )
		{
			ThrowContextLostException();	
		}
	}

	public static void ThrowContextLostException ()
	{
		throw new Exception ( "Context is lost" );
	}

	public TrackNode AddTrack(TrackQueueItem trackAbsoluteValues, int branchIdx = 0) 
	{		  
		if (!themedLayerMatrices.AreMatricesLoadedForContext(trackAbsoluteValues.themeContext)) 
		{ 
			Debug.LogError ( "Theme is not loaded, tracks cannot be added: " + trackAbsoluteValues.themeContext ); 
			return null;
		}
		
		if (!IsAssetThemeLoaded(trackAbsoluteValues.themeContext)) 
		{ 
			Debug.LogError ( "Theme is not loaded, tracks cannot be added: " + trackAbsoluteValues.themeContext ); 
			return null;
		}
		
		TrackNode result;
		
		TrackLayerMeta laneitemMeta;
		TrackLayerMeta meshMeta;
		TrackLayerMeta decorationMeta;
		TrackLayerMeta boostMeta;
		
		TrackLayerMatrix laneitemMatrix;
		TrackLayerMatrix boostMatrix;
		TrackLayerMatrix baseMeshMatrix;
		TrackLayerMatrix decorationMatrix;
		
		TrackNodePool pool ;
		bool trackPoolFound = this._trackPrefabPoolLookup.TryGetValue(trackAbsoluteValues.trackPrefabPath, out pool );

		if (!trackPoolFound)
		{
			Debug.LogError( string.Format( "Track pool with path {0} not found!", trackAbsoluteValues.trackPrefabPath) );
			return null;
		}
		
		if (pool.count == 0 )
		{
			Debug.LogError( string.Format( "Track pool with path {0} was empty to allocate a {1} prefab from!", trackAbsoluteValues.trackPrefabPath, trackAbsoluteValues.ToStringShort()), pool.gameObject );
			return null;
		}

		_tempTipsList.Clear ( );
		
		if ( currentNode != null )
		{
			currentNode.FindTips(ref _tempTipsList);
		}

		result = pool.TakeFromPool( ); 
		result.transform.parent = activePooledTrackGroup;
		activeTracks.Add(result);
		
		if (currentNode == null)
		{
			currentNode = result; 
			currentNode.transform.localPosition = trackAbsoluteValues.trackOffset;  
			currentNode.transform.localRotation = Quaternion.identity;
			
			currentNode.trackInstance.transform.localPosition = Vector3.zero;
			currentNode.trackInstance.transform.localRotation = Quaternion.identity;
		}
		else 
		{
			_tempTipsList[branchIdx].ConnectChild(result, 0, 0, trackAbsoluteValues.trackOffset);
		}
		
		result.gameObject.SetActive(true);

		// Check matrix validity
		
		if (!themedLayerMatrices.AreMatricesLoadedForContext(trackAbsoluteValues.themeContext)) 
		{ 
			throw new Exception ( "Theme is not loaded, tracks cannot be added: " + trackAbsoluteValues.themeContext ); 
		}
		
		laneitemMeta  = null;
		meshMeta      = null;
		decorationMeta= null;
		boostMeta     = null;
		
		laneitemMatrix   = themedLayerMatrices.GetMatrixWithContext(trackAbsoluteValues.themeContext,  ThemedLayerMatrices.MatrixLayer.Laneitems);
		boostMatrix      = themedLayerMatrices.GetMatrixWithContext(trackAbsoluteValues.themeContext,  ThemedLayerMatrices.MatrixLayer.Boost);
		baseMeshMatrix   = themedLayerMatrices.GetMatrixWithContext(trackAbsoluteValues.themeContext,  ThemedLayerMatrices.MatrixLayer.BaseMeshes);
		decorationMatrix = themedLayerMatrices.GetMatrixWithContext(trackAbsoluteValues.themeContext,  ThemedLayerMatrices.MatrixLayer.Decorations);

		if (!string.IsNullOrEmpty(trackAbsoluteValues.laneitem))
		{
			if (laneitemMatrix != null)
			{
				if ( !laneitemMatrix.TryGetMeta(trackAbsoluteValues.laneitem, out laneitemMeta) )
				{
					throw new Exception ( "Matrix entry not found for laneitem : " + trackAbsoluteValues.laneitem + " unable to add track (" + trackAbsoluteValues.trackPrefabPath + ") to " + laneitemMatrix.name + " for " + trackAbsoluteValues.themeContext + "!" );
				}
			}
			else
			{
				Debug.LogError ( "laneitemMatrix was null but laneitem " + trackAbsoluteValues.laneitem + " is set!" , this.gameObject );
			}
		}
		
		if (!string.IsNullOrEmpty(trackAbsoluteValues.boostLayer))
		{
			if (boostMatrix != null)
			{
				if ( !boostMatrix.TryGetMeta(trackAbsoluteValues.boostLayer, out boostMeta) )
				{
					throw new Exception ( "Matrix entry not found for laneitem : " + trackAbsoluteValues.boostLayer + " unable to add track (" + trackAbsoluteValues.trackPrefabPath + ") to " + boostMatrix.name + " for " + trackAbsoluteValues.themeContext + "!" );
				}
			}
			else
			{
				Debug.LogError ( "Boost was null but boostLayer " + trackAbsoluteValues.boostLayer + " is set!" , this.gameObject );
			}
		}
		
		if (!string.IsNullOrEmpty(trackAbsoluteValues.baseMesh))
		{
			if ( !baseMeshMatrix.TryGetMeta(trackAbsoluteValues.baseMesh, out meshMeta) )
			{
				throw new Exception ( "Matrix entry not found for basemesh : " + trackAbsoluteValues.baseMesh + " unable to add track (" + trackAbsoluteValues.trackPrefabPath + ") to " + baseMeshMatrix.name + " for " + trackAbsoluteValues.themeContext + "!" );
			}
		}
		
		if (!string.IsNullOrEmpty(trackAbsoluteValues.decoration))
		{
			if ( !decorationMatrix.TryGetMeta(trackAbsoluteValues.decoration, out decorationMeta) )
			{
				throw new Exception ( "Matrix entry not found for decoration : " + trackAbsoluteValues.decoration + " unable to add track (" + trackAbsoluteValues.trackPrefabPath + ") to " + decorationMatrix.name + " for " + trackAbsoluteValues.themeContext + "!" );
			}
		}
					
		result.AddTrackLayers ( trackAbsoluteValues.speed, trackAbsoluteValues.themeContext, trackAbsoluteValues.userData, laneitemMeta, meshMeta, boostMeta, decorationMeta,  
			laneitemMeta  != null ? laneitemMeta.DequeueConfigIdx(trackAbsoluteValues.speed)  : -1,
			meshMeta      != null ? meshMeta.DequeueConfigIdx(trackAbsoluteValues.speed)      : -1, 
			decorationMeta!= null ? decorationMeta.DequeueConfigIdx(trackAbsoluteValues.speed): -1,
			boostMeta     != null ? boostMeta.DequeueConfigIdx(trackAbsoluteValues.speed)      : -1 );
		
		return result; 
	}

	public bool TryGetPool ( string trackPrefabPath, out TrackNodePool pool )
	{
		return _trackPrefabPoolLookup.TryGetValue(trackPrefabPath, out pool);
	}
	
	public void SetCurrentNode(TrackNode newNode, int numToKeep = -1) 
	{
		bool playCountIncrement = currentNode != newNode;
		
		currentNode = newNode; 
		
		if (currentNode != null) 
		{
			if (playCountIncrement)
			{
				currentNode.parentPool.playCount += 1;
			}

			if (numToKeep != -1)
			{
				TrackNode cullBefore = currentNode;
				
				for (int i = 0; i < numToKeep; i++)
				{
					cullBefore = cullBefore.parentNode;
					
					if (cullBefore == null)
					{
						return;
					}
				}
				
				CullBefore(cullBefore);
			}
		}
		else 
		{
			CullActiveTracks(); 
		}
	}

	public float maxTrackViewRange
	{
		get { return _maxTrackViewRange; }
		private set { _maxTrackViewRange = value; }
	}
	public float maxAssetRange
	{
		get { return _maxAssetRange; }
		private set { _maxAssetRange = value; }
	}
	
	public void CullActiveTracks() 
	{
		currentNode = null; 
		while ( activeTracks.Count > 0 )
		{
			var node = activeTracks[activeTracks.Count - 1];
			if ( node != null )
			{
				CullNode( node );
			}
			else
			{
				activeTracks.RemoveAt( activeTracks.Count - 1 );
			}
		}
		DestroyImmediate(activePooledTrackGroup.gameObject);
	}

	private void CullNode ( TrackNode node )
	{
		TrackLogger.Instance.Log( " ===> Culling Node : " + node.trackInstance.name, node.trackInstance.gameObject);
				
		activeTracks.Remove(node);
		node.Disconnect();
		node.parentPool.ReturnToPool(node);
	}

	public void CullBefore(TrackNode node) 
	{
		List<TrackNode> cullNodes = new List<TrackNode>();
		
		node.FindAllPrevious(ref cullNodes);
		
		for (int i = 0; i < cullNodes.Count; i++)
		{
			CullNode( cullNodes[i]);
		}
	}

	private void AssertValidViewRange(float layerWidth, float layerHeight, float eLayerWidth, float eLayerHeight)
	{
		if (eLayerWidth + eLayerHeight > maxTrackViewRange)
		{
			Debug.LogError( string.Format( "Asset instances in culling pool group will not be delivered to where needed maxHeight {0} + {1} > {2}" , eLayerHeight, eLayerWidth, maxTrackViewRange ) );
		}

		if (layerWidth + layerHeight > maxAssetRange)
		{
			Debug.LogError( string.Format( "Asset instances in culling pool will not be delivered to where needed layerMaxRadius {0} + {1} > {2}" , layerWidth, layerHeight, maxAssetRange ) );
		}
	}
	
	public void UpdateTrackObjects(Vector3 position, float viewWidth, float viewHeight, float eViewWidth, float eViewHeight, TrackLayer.RangeType rangeType = TrackLayer.RangeType.Partial, TrackNode.LayerMgrFlags layerMgrFlags = TrackNode.LayerMgrFlags.All ) 
	{
		if (currentNode)
		{
			AssertValidViewRange(viewWidth, viewHeight, eViewWidth, eViewHeight);
			
			float travelAtCurrent = currentNode.GetApproximateTravelInTrack(position);
			float lengthAtCurrent = currentNode.GetApproximateLengthFromTravelInTrack ( travelAtCurrent );

			currentNode.UpdateNodeTree(lengthAtCurrent, eViewWidth, eViewHeight, viewWidth, viewHeight, rangeType, layerMgrFlags );
		}
	}

	public void UpdateFromCurrentNode(float travelAtCurrent, TrackNode.LayerMgrFlags layerMgrFlags, float viewWidth, float viewHeight, float eViewWidth, float eViewHeight)
	{
		AssertValidViewRange(viewWidth, viewHeight, eViewWidth, eViewHeight);
		
		float lengthAtCurrent = currentNode.GetApproximateLengthFromTravelInTrack ( travelAtCurrent );	
		currentNode.UpdateNodeTree(lengthAtCurrent, eViewWidth, eViewHeight, viewWidth, viewHeight, TrackLayer.RangeType.Partial, layerMgrFlags );
	}
	
	public int FindActiveLayerCount()
	{
		if (currentNode)
		{
			return currentNode.FindRoot().FindMaxDepth(0);
		}
		
		return 0;
	}
	
	public int FindNodeLayersAhead()
	{
		if (currentNode)
		{
			return currentNode.FindMaxDepth(0);
		}
		
		return 0;
	}
	
	public TrackNode FindActiveNodeWithTrack(TrackBase track)
	{
		for (int j = 0; j < activeTracks.Count; j++)
		{
			if (activeTracks[j].trackInstance == track)
			{
				return activeTracks[j];
			}
		}

		return null;
	}
	
	public bool FindClosestNodeFast ( float travel, out TrackNode nearestNode, out float tOnCurve )
	{
		for (int i = 0; i < activeTracks.Count; i++)
		{
			TrackNode node = activeTracks[i];
			
			float trackStart = node.trackInstance.instance.transform.position.z;
			float trackLength = node.GetApproxLength ();

			if ( travel < trackStart + trackLength )
			{
				nearestNode = node;
				tOnCurve = Mathf.Clamp01( ( travel - trackStart ) / trackLength );

				return travel >=  trackStart;
			}
			else if ( i == activeTracks.Count - 1 )
			{
				nearestNode = node;
				tOnCurve = 1;

				return false;
			}
		}

		nearestNode = null;
		tOnCurve = 0;

		return false;
	}

	public TrackNode FindClosestNodeOnLanes(Vector3 position, out ClosestSplineResult csr)
	{
		csr = default(ClosestSplineResult);
		int csrNodeIdx = -1;
		
		for (int i = 0; i < activeTracks.Count; i++)
		{
			TrackNode node = activeTracks[i];

			ClosestSplineResult current = node.trackInstance.FindClosestPointOnLanes(position);

			if (
				!csr.HasResult()
				||
				current.distanceSqToSpline < csr.distanceSqToSpline  )
			{
				csr = current;
				csrNodeIdx = i;
			}
		}

		if ( csrNodeIdx != -1)
		{
			return activeTracks[csrNodeIdx];
		}
		
		return null;
	}

	public bool FindLaneSpline(Vector3 position, out TrackRefSpline spline, out float tOnSpline)
	{
		for (int i = 0; i < activeTracks.Count; i++)
		{
			TrackNode node = activeTracks[i];
			
			// If the player is too far behind, don't check the nodes
			if ( position.z  < node.trackInstance.transform.position.z )
			{
				continue;
			}
			
			if ( position.z >= node.trackInstance.transform.position.z + node.GetApproxLength() )
			{
				continue;
			}
			
			ClosestSplineResult csr = node.trackInstance.FindClosestPointOnLanes ( position );
			
			if ( csr.spline != null )
			{
				spline = csr.spline;
				tOnSpline = csr.tf;
				return true;
			}
		}

		spline = null;
		tOnSpline = 0;
		
		return false;
	}
}
