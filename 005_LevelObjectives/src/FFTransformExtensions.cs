/*
 * Reports whether a transform lies anywhere below another by climbing its parent chain; a null
 * parent always matches, and a transform is not counted as its own descendant.
 */
using UnityEngine;

public static class FFTransformExtensions
{
	public static bool IsDescendantOf(this Transform current, Transform parent)
	{
		if(parent == null)
		{
			return true;
		}

		Transform iter	=current.parent;
		while(iter != null)
		{
			if(iter == parent)
			{
				return true;
			}

			iter =iter.parent;
		}
		return false;
	}
}
