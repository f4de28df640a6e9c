/*
 * Tests whether a run of points is straight and evenly rotated, either from a spline's control
 * points or from plain position and rotation arrays. Straightness is the angle in degrees between
 * each pair of consecutive direction vectors. Rotation is the angle between each neighbouring pair
 * of rotations. Any single value above the tolerance fails the test.
 */
using UnityEngine;

public static class CurvySpline_IsStraightLine {
	public static bool IsStraightLine(this CurvySpline spline, float tolerance = 0.01f) {
		if (spline.ControlPointCount < 2) {
			return false;
		}
		Vector3 current;
		Vector3 previous;
		Vector3 next;
		int i;
		int j;
		CurvySplineSegment firstControlPoint = spline.GetFirstControlPoint();
		CurvyConnection connectionAny = firstControlPoint.ConnectionAny;
		CurvySplineSegment lastControlPoint = spline.GetLastControlPoint();
		CurvyConnection connectionAny2 = lastControlPoint.ConnectionAny;
		Quaternion localRotation;
		Quaternion nextRotation;
		// When the first point has a connection with a nonzero Heading, the segment leading into
		// it from GetPrevPosition must also line up with the first segment.
		if (connectionAny != null && connectionAny.Heading != 0) {
			previous = spline.ControlPoints[0].GetPrevPosition();
			current = spline.ControlPoints[0].Position;
			next = spline.ControlPoints[1].Position;
			float value = Vector3.Angle(current - previous, next - current);
			if (value > tolerance) {
				return false;
			}
		}
		if (connectionAny2 != null && connectionAny2.Heading != 0) {
			previous = spline.ControlPoints[spline.ControlPointCount - 2].Position;
			current = spline.ControlPoints[spline.ControlPointCount - 1].Position;
			next = spline.ControlPoints[spline.ControlPointCount - 1].GetNextPosition();
			float value2 = Vector3.Angle(current - previous, next - current);
			if (value2 > tolerance) {
				return false;
			}
		}
		// Example: local positions (0,0,0), (1,0,0) and (2,0.1,0) give directions (1,0,0) and
		// (1,0.1,0), about 5.7 degrees apart, so the spline is rejected.
		previous = spline.ControlPoints[0].Transform.localPosition;
		current = spline.ControlPoints[1].Transform.localPosition;
		for (i = 2; i < spline.ControlPointCount; i++) {
			next = spline.ControlPoints[i].Transform.localPosition;
			float value3 = Vector3.Angle(current - previous, next - current);
			// The tolerance applies to each neighbouring pair on its own, so many small bends that
			// each stay under it still pass.
			if (value3 > tolerance) {
				return false;
			}
			previous = current;
			current = next;
		}
		localRotation = spline.ControlPoints[0].Transform.localRotation;
		for (j = 1; j < spline.ControlPointCount; j++) {
			nextRotation = spline.ControlPoints[j].Transform.localRotation;
			float value4 = Quaternion.Angle(localRotation, nextRotation);
			if (value4 > tolerance) {
				return false;
			}
			localRotation = nextRotation;
		}
		return true;
	}

	public static bool IsStraightLine(Vector3[] positions, Quaternion[] rotations = null, float tolerance = 0.01f) {
		if (positions.Length < 2) {
			return false;
		}
		// Two points always form a line, so in this case the rotations are never checked.
		if (positions.Length == 2) {
			return true;
		}
		Vector3 current;
		int i;
		int j;
		Vector3 previous = positions[0];
		current = positions[1];
		Vector3 next;
		Quaternion rotation;
		Quaternion nextRotation;
		for (i = 2; i < positions.Length; i++) {
			next = positions[i];
			float value = Vector3.Angle(current - previous, next - current);
			if (value > tolerance) {
				return false;
			}
			previous = current;
			current = next;
		}
		if (rotations != null) {
			rotation = rotations[0];
			for (j = 1; j < rotations.Length; j++) {
				nextRotation = rotations[j];
				float value2 = Quaternion.Angle(rotation, nextRotation);
				if (value2 > tolerance) {
					return false;
				}
				rotation = nextRotation;
			}
		}
		return true;
	}
}
