using UnityEngine;
using System.Collections.Generic;

public class TutorialTag : MonoBehaviour 
{
	[SerializeField] private string m_TagID = null;
	public string TagID { get{ return m_TagID; } }
	
	/// <summary>
	/// Returns all TutorialTag instances on children of the target that match ID
	/// </summary>
	/// <param name="target"></param>
	/// <param name="id"></param>
	public static TutorialTag[] FindInTarget(GameObject target, string id)
	{
		// Inactive children are skipped, and the target itself is included if it has a tag.
		TutorialTag[] found = target.GetComponentsInChildren<TutorialTag>();
		
		List<TutorialTag> ret = new List<TutorialTag>();
		
		for (int n=0; n<found.Length; n++)
		{
			// A tag with a null ID throws here; the match is exact and case-sensitive.
			if (found[n].TagID.Equals(id))
			{
				ret.Add(found[n]);
			}
		}
		
		return ret.ToArray();
	}
}
