/*
 * Loads the layers listed in a TrackLayerMatrixData, pairs each with the cached tracks it can
 * decorate, and totals the asset and object instances they need. SetData runs first: it steps one
 * AddLayer coroutine per entry under the yield timer, then builds the path lookup.
 * BuildPoolRequirements then takes the largest count per asset path or type across layers, and the
 * static Combine methods add those counts across matrices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BrivaRo;
using BrivaRo.TalnoDex;
using BrivaRo.Random;
using UnityEngine;
using UnityEngine.Profiling;

[Serializable]
public class TrackLayerMatrix : MonoBehaviour
{
	/// <summary>
	/// Flags start at bit 1, so zero means no skip reason has been recorded.
	/// </summary>
	[Flags]
	public enum SkippedReason 
	{
		NotEnabledForAnyMatrixTrackSets		= 1 << 1,
		ValidTracksArentInTrackSet			= 1 << 2,
		NoCompatibleTracks					= 1 << 3,
		NoSimilarTrackLengths				= 1 << 4,
		NoEnabledLayerConfigs				= 1 << 5,
		NoRequiredThemesUsed                = 1 << 6,
		AllThemeContextsExcluded            = 1 << 7,

		Unknown								= 1 << 30
	}

	/// <summary>
	/// Built only at the end of SetData, and TryGetMeta and HasMeta need it; a duplicate layerPath
	/// makes building it throw.
	/// </summary>
	private Dictionary<string, TrackLayerMeta> layerMetaDict;

	[HideInInspector]
	public List<TrackLayerMeta> layerMetas = new List<TrackLayerMeta>();

	public DecorationLevel level;
	public List<AssetRequirement> assetReqs;
	public List<TypeRequirement> objReqs;

	public bool AreAssetRequirementsBuilt() {
		return assetReqs != null && objReqs != null;
	}

	private void BuildDict()
	{
		layerMetaDict = new Dictionary<string, TrackLayerMeta>();

		for (int i = 0; i < layerMetas.Count; i++)
		{
			layerMetaDict.Add(layerMetas[i].layerPath, layerMetas[i]);
		}
	}

	public bool TryGetMeta(string trackLayerPath, out TrackLayerMeta meta)
	{
		return layerMetaDict.TryGetValue(trackLayerPath, out meta);
	}

	public bool HasMeta(string trackLayerPath)
	{
		return layerMetaDict.ContainsKey(trackLayerPath);
	}

	/// <summary>
	/// Adds the layer's meta only if at least one track from an enabled set passes every check.
	/// Each early exit just ends the coroutine, which leaves the layer out.
	/// </summary>
	private IEnumerator AddLayer(ResourceMan.Context setContext, TrackLayerMatrixData.LayerEntry layerEntry, TrackLayerMatrixData data, YieldTimer timer, DecorationLevel level, IList<ResourceMan.Context> themeContexts, Dictionary<string, TrackNodePool> trackCache)
    {
		// The first MoveNext from SetData stops here, so loading begins on the second step.
		yield return null;

		if (!ResourceMan.ResMan.Instance.TryLoadObjectWithContextAsync(setContext, layerEntry.trackLayerPath, typeof(TrackLayer), out BrivaRo.TalnoDex.IResourceAdapterRequest layerReq))
        {
			Debug.LogError("track layer not found at: " + layerEntry.trackLayerPath
				+ ", in context: " + setContext
				+ " | matrix: " + data.name, data.gameObject);
			yield break;
		}

		while (!layerReq.IsDone())
        {
			timer.ForceYield();
			yield return null;
			timer.ResumedFromYield();
		}

		TrackLayer originalPrefab = layerReq.Asset as TrackLayer;

		if (originalPrefab == null)
        {
			Debug.LogError("track layer not found at: " + layerEntry.trackLayerPath
				+ ", in context: " + setContext
				+ " | matrix: " + data.name, data.gameObject);
			yield break;
		}

		// Ignored entries are still loaded first, so a missing asset is reported even for them.
		if (layerEntry.ignoreLayer)
        {
			yield break;
        }

		try
        {
			originalPrefab.RunValidation();
        }
		catch(ValidationException e)
        {
			Debug.LogException(e, e.sourceObject);
        }

		// Deactivating the source makes the copy start inactive, so it runs no activation
		// callbacks before its view components are destroyed. The source is reactivated
		// afterwards.
		originalPrefab.gameObject.SetActive(false);
		var layerPrefab = GameObject.Instantiate(originalPrefab.gameObject).GetComponent<TrackLayer>();

		var layerViews = layerPrefab.gameObject.GetInterfacesInChildren<ITrackObjectLayerView>(true);

		for (int i = 0; i < layerViews.Count; i++)
		{
			Destroy(layerViews[i].viewMonoBehaviour);

			if(timer.ShouldYield())
            {
				yield return null;
				timer.ResumedFromYield();
			}
		}

		originalPrefab.gameObject.SetActive(true);

		// Realtime timers mirror configurations four per batch; otherwise -1 is passed.
		int batchSize = timer.IsRealtime ? 4 : -1;
		var configMirror = layerPrefab.MirrorConfigs(timer, batchSize);

		while (configMirror.MoveNext())
        {
			yield return null;
			timer.ResumedFromYield();
		}

		layerPrefab.transform.parent = transform;

		var meta = new TrackLayerMeta();
		meta.Initialise(layerEntry.trackLayerPath, layerPrefab, level, new FFSystemRandom(new System.Random()));

		// The config and track checks below run only while this is still zero.
		TrackLayerMatrix.SkippedReason skipReason = 0;

		if(originalPrefab.HasAnyThemeExclusions())
        {
			int numContextsExcludedFrom = 0;

			for(int i = 0; i < themeContexts.Count; i++)
            {
				bool excludes = originalPrefab.HasExcludedTheme(themeContexts[i]);

				if(excludes)
                {
					numContextsExcludedFrom++;
                }
            }

			// True only when every context is excluded: 3 of 3 skips the layer, while 2 of 3 keeps
			// it. An empty context list counts as all excluded, since 0 equals 0.
			bool anyContexts = numContextsExcludedFrom == themeContexts.Count;

			if(anyContexts)
            {
				skipReason |= SkippedReason.AllThemeContextsExcluded;
			}
        }

		if(originalPrefab.HasAnyThemeRequirements())
        {
			int numExpectedTrackSetsFoundIn = 0;

			for (int i = 0; i < themeContexts.Count; i++)
			{
				bool containsContext = originalPrefab.HasRequiredTheme(themeContexts[i]);

				if (containsContext)
				{
					numExpectedTrackSetsFoundIn++;
				}
			}

			// With theme requirements, at least one given context must match, so an empty context
			// list always skips the layer.
			if (numExpectedTrackSetsFoundIn == 0)
			{
				skipReason |= SkippedReason.NoRequiredThemesUsed;
			}
		}

		if(skipReason == 0)
        {
			// Set first and cleared by the first config not marked ignore, so a layer with no
			// configurations stays flagged.
			skipReason |= SkippedReason.NoEnabledLayerConfigs;

			for (int j = 0; j < layerPrefab.configurationCount; j++)
			{
				var config = layerPrefab.GetConfiguration(j);

				if (!config.ignore)
				{
					skipReason &= ~SkippedReason.NoEnabledLayerConfigs;
					break;
				}
			}
		}

		if(skipReason == 0)
        {
			// Cleared once any track set is enabled for the layer; enabled is indexed in step with
			// data.trackSets.
			skipReason |= SkippedReason.NotEnabledForAnyMatrixTrackSets;

			for (int j = 0; j < data.trackSets.Count; j++)
			{
				if (layerEntry.enabled[j] == false)
				{
					continue;
				}

				skipReason &= ~SkippedReason.NotEnabledForAnyMatrixTrackSets;
				var trackSet = data.trackSets[j];

				for (int k = 0; k < trackSet.tracks.Count; k++)
				{
					if(timer.ShouldYield())
                    {
						yield return null;
						timer.ResumedFromYield();
					}

					// skipReason runs across all tracks: a failed stage sets its flag, a passed
					// stage clears it, and AddRejectedTrack gets whatever value it holds at that
					// moment.
					if (!trackCache.TryGetValue(trackSet.tracks[k], out TrackNodePool nodePool))
					{
						skipReason |= SkippedReason.ValidTracksArentInTrackSet;
						meta.AddRejectedTrack(trackSet.tracks[k], skipReason);
						continue;
					}

					skipReason &= ~SkippedReason.ValidTracksArentInTrackSet;

					var trackNode = nodePool.Peek();

					if (!meta.layerPrefab.IsTrackCompatible(trackNode.trackInstance))
					{
						meta.AddRejectedTrack(trackSet.tracks[k], skipReason);
						skipReason |= SkippedReason.NoCompatibleTracks;
						continue;
					}

					skipReason &= ~SkippedReason.NoCompatibleTracks;

					DynamicTrack dynTrack = trackNode.trackInstance as DynamicTrack;

					// OnceNoScale layers need a dynamic track within 10% of dynamicLength: with
					// 20, path lengths from 18 to 22 pass. Non-dynamic tracks skip this check.
					if (dynTrack 
						&& meta.layerPrefab.dynamicFillMode == DeformToSpline.Mode.OnceNoScale 
						&& Mathf.Abs(dynTrack.dynamicPath.Length - meta.layerPrefab.dynamicLength) > (meta.layerPrefab.dynamicLength * .1f))
					{
						meta.AddRejectedTrack(trackSet.tracks[k], skipReason);
						skipReason |= SkippedReason.NoSimilarTrackLengths;
						continue;
					}

					skipReason &= ~SkippedReason.NoSimilarTrackLengths;

					// A track listed in several enabled sets is cached once.
					if (!meta.HasCacheForTrack(trackSet.tracks[k]))
					{
						meta.AddTrack(trackSet.tracks[k], nodePool.trackPrefab, trackNode.trackInstance);
					}
				}
			}
		}

		// Layers are dropped only for having no accepted track; skip flags alone do not decide
		// this.
		if (meta.trackLayerCaches.Count == 0)
		{
			yield break;
		}

		layerMetas.Add(meta);
	}

	/// <summary>
	/// Replaces layerMetas. Layers are added as their coroutines finish, so their order need not
	/// follow data.layers.
	/// </summary>
	public IEnumerator SetData(ResourceMan.Context setContext, IList<ResourceMan.Context> themeContexts, TrackLayerMatrixData data, Dictionary<string, TrackNodePool> trackCache, DecorationLevel level, YieldTimer timer)
	{
		layerMetas = new List<TrackLayerMeta>(data.layers.Count);
		var layerYieldWaits = new List<IEnumerator>(data.layers.Count);

		for (int i = 0; i < data.layers.Count; i++)
		{
			var layerEntry = data.layers[i];
			layerYieldWaits.Add(AddLayer(setContext, layerEntry, data, timer, level, themeContexts, trackCache));
		}

		int numLayersPerStep;

		// Realtime timers step one coroutine per pass, others up to 20.
		if (timer.IsRealtime)
		{
			numLayersPerStep = 1;
		}
		else
        {
			numLayersPerStep = 20;
        }

		while (layerYieldWaits.Count > 0)
		{
			int activeIndex = 0;

			//Walk backwards so we can remove active stuff while going through the list
			for (int i = layerYieldWaits.Count - 1; i >= 0; i--)
			{
				bool finished = !layerYieldWaits[i].MoveNext();

				if (finished)
				{
					layerYieldWaits.RemoveAt(i);
				}

				// Counting from the end, only the last numLayersPerStep coroutines advance per
				// pass, and earlier ones wait until later ones finish. With 25 entries and a step
				// of 20, indexes 24 down to 5 advance first.
				activeIndex++;

				if (activeIndex >= numLayersPerStep)
                {
					break;
                }
			}

			// Yields only when the budget is spent, so several passes may run in one frame.
			if (timer.ShouldYield())
            {
				yield return null;
				timer.ResumedFromYield();
			}
		}

		BuildDict();
	}

	/// <summary>
	/// Collects every layer's failure message and throws once, naming this matrix.
	/// </summary>
	public void ValidateForTheme(ResourceMan.Context context)
	{
		var badTrackLayers = new StringBuilder();

		for (int i = 0; i < layerMetas.Count; i++)
		{
			try
			{
				layerMetas[i].layerPrefab.ValidateForThemes(new ResourceMan.Context[] { context });
			}
			catch (ValidationException error)
			{
				badTrackLayers.AppendLine(error.Message);
			}
		}

		if(badTrackLayers.Length > 0)
        {
			throw new ValidationException("Baked track layers are invalid for this theme: " + name + " -> \n" + badTrackLayers.ToString(), this.gameObject);
        }
	}

	/// <summary>
	/// Linear search that works before the dictionary exists and returns null when no path matches.
	/// </summary>
	public TrackLayerMeta FindLayerEntry(string path)
	{
		for (int i = 0; i < layerMetas.Count; i++)
		{
			if (layerMetas[i].layerPath == path)
			{
				return layerMetas[i];
			}
		}

		return null;
	}

	public void ResetPoolRequirements()
	{
		for (int i = 0; i < layerMetas.Count; i++)
		{
			layerMetas[i].ResetCounts();
		}
	}

	/// <summary>
	/// Within a matrix, counts are maxed, not summed: layers needing 3 and 5 of an asset give 5.
	/// Progress is i/count after layer i, so it ends at (n-1)/n rather than 1.
	/// </summary>
	public IEnumerator BuildPoolRequirements(DecorationLevel level, float minimumCameraPos, float footerLength, float footerPosition, YieldTimer timer, Action<float> progress = null)
	{
		this.level = level;

		var assets = new Dictionary<string, AssetRequirement>();
		var objs = new Dictionary<Type, TypeRequirement>();

		for (int i = 0; i < layerMetas.Count; i++)
		{
			var meta = layerMetas[i];
			var trackData = meta.layerPrefab.GetAllTrackData(false);

			meta.ConstructAssetRequirements(trackData, level, minimumCameraPos, footerPosition);
			meta.ConstructObjectRequirements(trackData, level, minimumCameraPos, footerPosition);

			foreach (var assetReqEntry in meta.assetRequirements)
			{
				var path = assetReqEntry.Key;

				if(string.IsNullOrEmpty(path))
                {
					continue;
                }

				var maxInstances = assetReqEntry.Value;

				if (!assets.TryGetValue(path, out AssetRequirement req))
				{
					req = new AssetRequirement();
					req.assetPath = path;
					assets.Add(path, req);
				}

				// With debugging on, each layer's own count is kept; Add throws if two metas share
				// a layerPath.
				if (DebugUtil.enabled)
				{
					req.layerInstanceMap ??= new Dictionary<string, int>();
					req.layerInstanceMap.Add(meta.layerPath, maxInstances);
				}

				req.maxInstances = Mathf.Max(req.maxInstances, maxInstances);

				if (timer.ShouldYield())
				{
					yield return new WaitForSeconds(0);
					timer.ResumedFromYield();
				}
			}

			foreach (var objReqEntry in meta.objectRequirements)
			{
				var type = objReqEntry.Key;
				var maxInstances = objReqEntry.Value;

				if (!objs.TryGetValue(type, out TypeRequirement typeReq))
				{
					typeReq = new TypeRequirement();
					typeReq.type = type;
					objs.Add(type, typeReq);
				}

				if (DebugUtil.enabled)
				{
					typeReq.layerInstanceMap ??= new Dictionary<string, int>();
					typeReq.layerInstanceMap.Add(meta.layerPath, maxInstances);
				}

				typeReq.maxInstances = Mathf.Max(typeReq.maxInstances, maxInstances);
			}

			if (progress is object)
			{
				progress(i / (float)(layerMetas.Count));
			}

			if (timer.ShouldYield())
			{
				yield return new WaitForSeconds(0);
				timer.ResumedFromYield();
			}
		}

		// Assigned only after all layers are merged, so a first build leaves
		// AreAssetRequirementsBuilt false until done.
		assetReqs = new List<AssetRequirement>(assets.Values);
		objReqs = new List<TypeRequirement>(objs.Values);
	}

	/// <summary>
	/// Across matrices, counts are summed: 3 and 5 of one asset give 8. Each matrix needs assetReqs
	/// set, as BuildPoolRequirements does.
	/// </summary>
	public static Dictionary<string, AssetRequirement> CombineAssetRequirements(IList<TrackLayerMatrix> matrices)
	{
		int entries = 0;

		for (int i = 0; i < matrices.Count; i++)
		{
			entries += matrices[i].assetReqs.Count;
		}

		var assetReqs = new Dictionary<string, AssetRequirement>(entries);

		for (int i = 0; i < matrices.Count; i++)
		{
			for (int j = 0; j < matrices[i].assetReqs.Count; j++)
			{
				var entry = matrices[i].assetReqs[j];

				if (!assetReqs.TryGetValue(entry.assetPath, out AssetRequirement combinedEntry))
				{
					combinedEntry = new AssetRequirement();
					combinedEntry.assetPath = entry.assetPath;
					assetReqs.Add(entry.assetPath, combinedEntry);
				}

				combinedEntry.maxInstances += entry.maxInstances;
			}
		}

		return assetReqs;
	}

	/// <summary>
	/// Sums type counts across matrices the same way.
	/// </summary>
	public static Dictionary<Type, TypeRequirement> CombineTypeRequirements(IList<TrackLayerMatrix> matrices)
	{
		int entries = 0;

		for (int i = 0; i < matrices.Count; i++)
		{
			entries += matrices[i].objReqs.Count;
		}

		var objReqs = new Dictionary<Type, TypeRequirement>(entries);

		for (int i = 0; i < matrices.Count; i++)
		{
			for (int j = 0; j < matrices[i].objReqs.Count; j++)
			{
				var entry = matrices[i].objReqs[j];

				if (!objReqs.TryGetValue(entry.type, out TypeRequirement combinedEntry))
				{
					combinedEntry = new TypeRequirement();
					combinedEntry.type = entry.type;
					objReqs.Add(entry.type, combinedEntry);
				}

				combinedEntry.maxInstances += entry.maxInstances;
			}
		}

		return objReqs;
	}
}
