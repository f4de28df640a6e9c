/*
 * Holds track sets and layer entries as a table, where each LayerEntry keeps one enabled flag per
 * track set. The insert, remove and swap methods change trackSets and every layer's flags together
 * so indexes stay aligned. FindLayerEntry caches a path lookup that AddLayer and RemoveLayer
 * clear, and validation throws when a layer's flag count differs from the set count.
 */
using System;
using System.Collections.Generic;
using BrivaRo;
using ResourceMan;
using UnityEngine;

public class TrackLayerMatrixData : MonoBehaviour, ValidationUtility.IValidatable
{
	/// <summary>
	/// Rebuilt on demand by FindLayerEntry after AddLayer or RemoveLayer reset it; direct edits to
	/// layers do not reset it.
	/// </summary>
	private Dictionary<string, LayerEntry> layerMap;

	[HideInInspector]
	public List<TrackSetEntry> trackSets = new List<TrackSetEntry>();
	[HideInInspector]
	public List<LayerEntry> layers = new List<LayerEntry>();

	public void AddTrackSet(TrackSetEntry newSet)
	{
		InsertTrackSet(trackSets.Count, newSet);
	}

	/// <summary>
	/// New sets start disabled for every layer, inserted at the same index so later flags shift
	/// with their sets.
	/// </summary>
	public void InsertTrackSet(int index, TrackSetEntry set)
	{
		trackSets.Insert(index, set);

		for (int i = 0; i < layers.Count; i++)
		{
			var layer = layers[i];
			layer.enabled.Insert(index, false);
		}
	}

	public void RemoveTrackSet(int index)
	{
		trackSets.RemoveAt(index);

		for (int i = 0; i < layers.Count; i++)
		{
			var layer = layers[i];
			layer.enabled.RemoveAt(index);
		}
	}

	/// <summary>
	/// Flags swap with their sets, so each layer keeps its state for the moved sets.
	/// </summary>
	public void SwapTrackSet(int indexA, int indexB)
	{
		var temp = trackSets[indexA];
		trackSets[indexA] = trackSets[indexB];
		trackSets[indexB] = temp;

		for (int i = 0; i < layers.Count; i++)
		{
			var layer = layers[i];

			var temp2 = layer.enabled[indexA];
			layer.enabled[indexA] = layer.enabled[indexB];
			layer.enabled[indexB] = temp2;
		}
	}

	/// <summary>
	/// Returns null for unknown paths; a duplicate trackLayerPath makes the first build throw.
	/// </summary>
	public LayerEntry FindLayerEntry(string path)
	{
		if (layerMap == null)
		{
			layerMap = new Dictionary<string, LayerEntry>();

			for (int i = 0; i < layers.Count; i++)
			{
				layerMap.Add(layers[i].trackLayerPath, layers[i]);
			}
		}

		if (layerMap.TryGetValue(path, out LayerEntry layer))
		{
			return layer;
		}

		return null;
	}

	public void AddLayer(string trackLayerPath)
	{
		var newLayer = new LayerEntry();
		newLayer.trackLayerPath = trackLayerPath;
		newLayer.enabled = new List<bool>(trackSets.Count);

		while (newLayer.enabled.Count < trackSets.Count)
		{
			newLayer.enabled.Add(false);
		}

		layers.Add(newLayer);
		layerMap = null;
	}

	public void RemoveLayer(LayerEntry layer)
	{
		layers.Remove(layer);
		layerMap = null;
	}

	/// <summary>
	/// The path must name an existing layer. Ignored layers give an empty list; otherwise tracks of
	/// enabled sets are concatenated, keeping tracks that appear in several sets more than once.
	/// </summary>
	public List<string> GetTracksForLayer(string trackLayerPath)
	{
		var layer = FindLayerEntry(trackLayerPath);
		var tracks = new List<string>();

		if (layer.ignoreLayer)
		{
			return tracks;
		}

		for (int i = 0; i < trackSets.Count; i++)
		{
			var currentSet = trackSets[i];

			if (!layer.enabled[i])
			{
				continue;
			}

			tracks.AddRange(currentSet.tracks);
		}

		return tracks;
	}

	public Dictionary<string, List<string>> GetTracksForAllLayers()
	{
		var trackLayerMap = new Dictionary<string, List<string>>();

		for (int i = 0; i < layers.Count; i++)
		{
			List<string> tracks = GetTracksForLayer(layers[i].trackLayerPath);
			trackLayerMap.Add(layers[i].trackLayerPath, tracks);
		}

		return trackLayerMap;
	}

	[Serializable]
	public class TrackSetEntry
	{
		public string name;

		[ResManAsset("Prefabs/Track Prefabs", ".prefab")]
		public List<string> tracks = new List<string>();
	}

	[Serializable]
	public class LayerEntry
	{
		[ResManAsset("Prefabs/Track Layers/", ".prefab")]
		public string trackLayerPath;

		public bool ignoreLayer;
		public List<bool> enabled = new List<bool>();

		public LayerEntry()
		{

		}
	}

	public void RunValidation()
	{
		ValidateEntryCount();
	}

	/// <summary>
	/// Only the flag count per layer is checked; the first mismatch throws.
	/// </summary>
	public void ValidateEntryCount()
	{
		if(layers == null)
        {
			return;
        }

		for(int i = 0; i < layers.Count; i++)
        {
			if(layers[i].enabled.Count != trackSets.Count)
            {
				throw new ValidationException("Incorrect amount of track set entries found." +
					"\nExpected: " + trackSets.Count + " Found: " + layers[i].enabled.Count, gameObject);
            }
        }
    }
}
