/*
 * Holds a list of track prefab entries and looks one up by its exact prefab path, returning -1
 * when none match.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrackSet : MonoBehaviour, ValidationUtility.IValidatable {

	[UsedImplicitly]
	public List<TrackPrefabInfo> entries;
	
	public int FindIndexOfTrack(string trackpath)
	{
		for (int i = 0; i < entries.Count; ++i)
		{
			if (entries[i].trackPrefabPath == trackpath)
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Passes as soon as any entry has more than zero instances; a null or empty list throws.
	/// </summary>
	public void RunValidation() {
		if (entries != null) {
			for (var i = 0; i < entries.Count; i++) {
				if (entries[i].instances > 0) {
					return;
				}
			}
		}

		throw new ValidationException("TrackSet " + name + " must contain at least one track entry with 1 or more instances.", this, null);
	}

}
