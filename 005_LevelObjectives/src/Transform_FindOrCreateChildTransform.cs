using UnityEngine;

// FindOrCreateChildTransform will create a GameObject for each child it cant find...  Nested, of course.
public static class Transform_FindOrCreateChildTransform
{
	/// <summary>
	/// Walks a slash-separated path, creating each missing level with an identity local transform.
	/// An empty name throws.
	/// </summary>
	public static Transform FindOrCreateChildTransform(this Transform parent, string inName)
	{	
		// Handle pint path/prefab path style. e.g. using name MyChild from /MyCanvas/MyChild
		if(inName[0] == '/')
		{
			inName = inName.Substring(1).Trim();
		}

		int nextPathItem = inName.IndexOf('/');

		string directChildName;
		string nextPath;

		if(nextPathItem == -1)
		{
			directChildName = inName;
			nextPath = string.Empty;
		}
		else
		{
			directChildName = inName.Substring(0, nextPathItem);
			// nextPath keeps its leading slash, which the recursive call strips.
			nextPath = inName.Substring(nextPathItem);
		}


		Transform result = parent.Find(directChildName);
		if(result == null)
		{
			result = new GameObject(directChildName).transform;
			// Local values are set after parenting so the new child sits exactly on its parent.
			result.parent = parent.transform;
			result.transform.localPosition = Vector3.zero;
			result.transform.localRotation = Quaternion.identity;
			result.transform.localScale = Vector3.one;
		}

		// Continue to grind down the path/prefab path
		if(!string.IsNullOrEmpty(nextPath))
		{
			return FindOrCreateChildTransform(result, nextPath);
		}

		// Base Case
		return result;
	}
}
