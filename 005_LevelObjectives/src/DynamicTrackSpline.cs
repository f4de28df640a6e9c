/*
 * Factory helpers that put a spline component on a new GameObject, leaving it empty, seeding it
 * with two control points, or copying properties from another spline.
 */
using UnityEngine;

public class DynamicTrackSpline : SplineTBase<DynamicTrack>
{
	public static DynamicTrackSpline Create()
	{
		return new GameObject("DynamicTrackPath", typeof(DynamicTrackSpline)).GetComponent<DynamicTrackSpline>();
	}

	public static DynamicTrackSpline CreateDefault()
	{
		DynamicTrackSpline dynamicTrackSpline = Create();
		dynamicTrackSpline.Closed = false;
		dynamicTrackSpline.Orientation = CurvyOrientation.ControlPoints;
		// Seeds an open path from the origin to ten units along Z, with orientation taken from the
		// control points.
		dynamicTrackSpline.Add(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f));
		return dynamicTrackSpline;
	}

	public static DynamicTrackSpline Create(CurvySpline from)
	{
		DynamicTrackSpline dynamicTrackSpline = Create();
		if ((bool)from)
		{
			CurvySpline_CopyProperties.CopyPropertiesFrom(dynamicTrackSpline, from, true);
		}
		return dynamicTrackSpline;
	}

	/// <summary>
	/// A null or destroyed source falls back to an empty spline, the same as the CurvySpline
	/// overload does.
	/// </summary>
	public static DynamicTrackSpline Create(DynamicTrackSpline from)
	{
		if ((bool)from)
		{
			return Create((CurvySpline)from);
		}
		return Create();
	}

	private void Start()
	{
	}
}
