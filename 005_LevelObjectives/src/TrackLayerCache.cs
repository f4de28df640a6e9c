/*
 * Holds one track instance chosen for a track layer, together with the length, scale and repeat
 * count used to fit the layer onto that track.
 */
using BrivaRo;
using BrivaRo.TalnoDex;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Profiling;

public class TrackLayerCache
{
	public string sourceLayerPath;
	public TrackLayer sourceLayer;

	public string trackPrefabPath;
	public TrackBase trackPrefab;
	public TrackBase trackInstance;
	public float trackLength;
	public int iterations;
	public float scale;

	public TrackLayerCache(string sourceLayerPath, TrackLayer sourceLayer, string trackPrefabPath, TrackBase trackPrefab, TrackBase trackInstance)
	{
		if(trackInstance is DynamicTrack)
        {
			var dyncTrack = (DynamicTrack) trackInstance;
			trackLength = dyncTrack.dynamicPath.Length;

			// For dynamic tracks, the path length, the layer's fill mode and its dynamic length
			// decide scale and iterations. Other tracks are measured along local Z from their
			// bounds and take one unscaled pass.
			DeformToSpline.CalculateScaleAndIterations(sourceLayer.dynamicFillMode, trackLength, sourceLayer.dynamicLength, out scale, out iterations);
		}
		else
        {
			trackLength = trackInstance.localBounds.size.z;
			iterations = 1;
			scale = 1f;
		}

		this.trackInstance = trackInstance;

		this.sourceLayerPath = sourceLayerPath;
		this.sourceLayer = sourceLayer;

		this.trackPrefabPath = trackPrefabPath;
		this.trackPrefab = trackPrefab;
	}
}
