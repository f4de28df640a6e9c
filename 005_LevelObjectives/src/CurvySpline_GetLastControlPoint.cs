/*
 * Returns the first or last control point of a spline by index, or null when the spline has no
 * control points.
 */
using UnityEngine;

public static class CurvySpline_GetLastControlPoint {
	public static CurvySplineSegment GetLastControlPoint(this CurvySpline spline) {
		if (spline.ControlPointCount > 0) {
			return spline.ControlPoints[spline.ControlPointCount - 1];
		}
		return null;
	}

	public static CurvySplineSegment GetFirstControlPoint(this CurvySpline spline) {
		if (spline.ControlPointCount > 0) {
			return spline.ControlPoints[0];
		}
		return null;
	}
}
