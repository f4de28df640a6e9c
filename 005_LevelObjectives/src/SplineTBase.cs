/*
 * Collects, by depth-first recursion, each spline of the requested subtype reachable through
 * segment connections, keeping only those whose owner matches when an owner is given. The ref
 * overload does the walk and uses the list as its visited set; the other overload starts it with a
 * fresh list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineTBase<TOwner> : CurvySpline where TOwner : UnityEngine.Object
{
    [HideInInspector]
    public TOwner owner;

    public SplineTBase()
    {
    }

    public void FindAllConnectedSplines<TSpline>(ref System.Collections.Generic.List<TSpline> out_Found, TOwner owner) where TSpline : SplineTBase<TOwner>
	{
		TSpline tSpline = this as TSpline;
		if (!ReferenceEquals(tSpline, null))
		{
			// Returning when the spline is already listed stops endless recursion between mutually
			// connected splines.
			if (out_Found.Contains(tSpline))
			{
				return;
			}
			if (owner == null || this.owner == owner)
			{
				out_Found.Add(tSpline);
			}
		}
		int i = 0;
		int childCount = this.Transform.childCount;
		while (i < childCount)
		{
			CurvySplineSegment curvySplineSegment = this.Transform.GetChild(i).GetComponent<CurvySplineSegment>();
			CurvySplineSegment curvySplineSegment2 = null;
			if (curvySplineSegment.Connection != null)
			{
				curvySplineSegment2 = curvySplineSegment.Connection.GetCounterpart(curvySplineSegment);
			}
			// Starting at -1 makes the first pass check the Connection counterpart; each later
			// pass advances through ConnectedBy.
			int j = -1;
			while (true)
			{
				if (curvySplineSegment2 != null && curvySplineSegment2.Spline is TSpline)
				{
					TSpline tSpline2 = curvySplineSegment2.Spline as TSpline;
					if (owner == null || tSpline2.owner == owner)
					{
						tSpline2.FindAllConnectedSplines<TSpline>(ref out_Found, owner);
					}
				}
				if (++j < curvySplineSegment.ConnectedBy.Count)
				{
					curvySplineSegment2 = curvySplineSegment.ConnectedBy[j];
				}
				else
				{
					break;
				}
			}
			i++;
		}
	}

	public List<T> FindAllConnectedSplines<T>(TOwner owner) where T : SplineTBase<TOwner>
	{
		List<T> result = new List<T>();
		FindAllConnectedSplines<T>(ref result, owner);
		return result;
	}
}
