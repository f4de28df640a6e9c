/*
 * Copies a source spline's shape and orientation settings onto another spline, plus its
 * auto-refresh settings when asked, and calls Refresh only when one of those settings really
 * differed. Each compared property is checked against the source before it is overwritten, so the
 * flag records real changes. The four Show display toggles are copied without any comparison, so
 * they never trigger a refresh on their own.
 */
using UnityEngine;

public static class CurvySpline_CopyProperties {
	public static bool CopyPropertiesFrom(this CurvySpline spline, CurvySpline source, bool copyAutoRefresh) {
		bool flag = false;
		// The comparisons must run before the matching assignments, since afterwards every pair
		// would be equal and the flag would stay false.
		flag |= !(spline.Interpolation == source.Interpolation);
		flag |= !(spline.Closed == source.Closed);
		flag |= !(spline.AutoEndTangents == source.AutoEndTangents);
		flag |= !(spline.Granularity == source.Granularity);
		spline.Interpolation = source.Interpolation;
		spline.Closed = source.Closed;
		spline.AutoEndTangents = source.AutoEndTangents;
		spline.Granularity = source.Granularity;
		flag |= !(spline.Orientation == source.Orientation);
		flag |= !(spline.SetControlPointRotation == source.SetControlPointRotation);
		flag |= !(spline.InitialUpVector == source.InitialUpVector);
		flag |= !(spline.Swirl == source.Swirl);
		flag |= !(spline.SwirlTurns == source.SwirlTurns);
		flag |= !(spline.UserValueSize == source.UserValueSize);
		spline.Orientation = source.Orientation;
		spline.SetControlPointRotation = source.SetControlPointRotation;
		spline.InitialUpVector = source.InitialUpVector;
		spline.Swirl = source.Swirl;
		spline.SwirlTurns = source.SwirlTurns;
		spline.UserValueSize = source.UserValueSize;
		if (copyAutoRefresh) {
			flag |= !(spline.AutoRefresh == source.AutoRefresh);
			flag |= !(spline.AutoRefreshLength == source.AutoRefreshLength);
			flag |= !(spline.AutoRefreshOrientation == source.AutoRefreshOrientation);
			spline.AutoRefresh = source.AutoRefresh;
			spline.AutoRefreshLength = source.AutoRefreshLength;
			spline.AutoRefreshOrientation = source.AutoRefreshOrientation;
		}
		spline.ShowApproximation = source.ShowApproximation;
		spline.ShowGizmos = source.ShowGizmos;
		spline.ShowOrientation = source.ShowOrientation;
		spline.ShowTangents = source.ShowTangents;
		// A spline that already matches the source is left without a rebuild, and the caller
		// learns this from the returned false.
		if (flag) {
			spline.Refresh();
		}
		return flag;
	}
}
