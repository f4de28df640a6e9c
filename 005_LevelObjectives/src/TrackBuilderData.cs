/*
 * Holds the track set and the four layer-matrix asset paths a track builder is set up with, and
 * during validation checks that every track set entry names a prefab path.
 */
using UnityEngine;
using ResourceMan;
using BrivaRo;

public class TrackBuilderData : MonoBehaviour, ValidationUtility.IValidatable
{
	public TrackSet trackSet;
	
	[ResManAsset(null, ".layermatrix.prefab", null, new string[] { }, new string[] { })]
	public string laneitemMatrixPath;
	
	[ResManAsset(null, ".layermatrix.prefab", null, new string[] { }, new string[] { })]
	public string boostLayerMatrixPath;
	
	[ResManAsset(null, ".layermatrix.prefab", null, new string[] { }, new string[] { })]
	public string baseMeshMatrixPath;

	[ResManAsset(null, ".layermatrix.prefab", null, new string[] { }, new string[] { })]
	public string decorationMatrixPath;
	
	public void RunValidation(){
		for (int i = 0; i < trackSet.entries.Count; i ++){
			if (string.IsNullOrEmpty(trackSet.entries[i].trackPrefabPath)){
				// Stops at the first entry with a null or empty path, and reports its index
				// against the track set's game object.
				throw new ValidationException("TrackSet "+ trackSet.name +" references a track prefab with no path at index "+ i, trackSet.gameObject);
			}
		}
	}
}
