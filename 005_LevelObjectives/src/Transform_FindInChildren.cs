using UnityEngine;
using System.Collections.Generic;

public static class Transform_FindInChildren
{
	/// <summary>
	/// Direct path lookup first, then depth-first over children; returns the first match or null.
	/// </summary>
	public static Transform FindInChildren(this Transform t, string name)
	{
		Transform outVal = t.Find(name);
		if (outVal == null)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform child = t.GetChild(i);
				outVal = FindInChildren(child, name);
				if (outVal != null)
				{
					return outVal;
				}
			}
		}
		return outVal;
	}

	// Find all transforms in children with the specified name.
	public static Transform[] FindManyInChildren(this Transform t, string name)
	{
		List<Transform> outTransforms = new List<Transform>(8);
		FindManyInChildren(t, name, ref outTransforms);
		return outTransforms.ToArray();
	}
	
	// Find the first component found in each object that has a transform with the specified name...
	public static T[] FindManyComponentsInChildren<T>(this Transform t, string name) where T : Component
	{
		return GetArrayComponents<T>(t.FindManyInChildren(name));
	}
	
	public static T[] GetArrayComponents<T>(Transform[] ts) where T : Component
	{
		T[] outVal = new T[ts.Length];
		for (int i = 0; i < ts.Length; i++)
		{
			// An entry stays null when an object has no T.
			T[] found = ts[i].GetComponentsInChildren<T>(true); // Find the specified component under any child object
			outVal[i] = found.Length > 0 ? found[0] : null;
		}
		return outVal;
	}

	/// <summary>
	/// Recursive search for any child objects in the parent with the specified name
	/// </summary>
	public static void FindManyInChildren(this Transform t, string name, ref List<Transform> transforms)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			if (t.GetChild(i).name == name)
			{
				transforms.Add(t.GetChild(i));
			}
			FindManyInChildren(t.GetChild(i), name, ref transforms);
		}
	}
}
