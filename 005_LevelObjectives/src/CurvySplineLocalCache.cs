/*
 * Saves each control point's sampled curve data (positions, up vectors and tangents) in that
 * point's own local space, then writes it back in world space, so the saved shape follows the
 * control points after their transforms move. Capture must run before Restore, and Restore expects
 * the spline to still have at least as many control points.
 */
using UnityEngine;

public class CurvySplineLocalCache {

    public ControlPointCache[] segments;

    public CurvySplineLocalCache() {

    }


    public void Capture(CurvySpline spline) {
        // One cache per control point, in the same order as the spline.
        segments = new ControlPointCache[spline.Count];
        for (int i = 0; i < segments.Length; i++) {
            var cache = new ControlPointCache();
            cache.Capture(spline [i]);
            segments [i] = cache;
        }
    }

    public void Restore(CurvySpline spline) {
        for (int i = 0; i < segments.Length; i++) {
            segments [i].Restore(spline [i]);
        }
    }




    public class ControlPointCache {

        public Vector3[] Approximation;
        public Vector3[] ApproximationUp;
        public Vector3[] ApproximationT;

        public ControlPointCache() {

        }

        public void Capture(CurvySplineSegment cp) {
            // Granularity 10 gives 11 samples per control point.
            int count = cp.Spline.Granularity + 1;
            Approximation = new Vector3[count];
            ApproximationUp = new Vector3[count];
            ApproximationT = new Vector3[count];


            Matrix4x4 world2local = cp.Transform.worldToLocalMatrix;

            for (int i = 0; i < count; i++) {
                // Positions use MultiplyPoint, which applies translation; up and tangent vectors
                // use MultiplyVector, which applies only rotation and scale.
                Approximation[i] = world2local.MultiplyPoint(cp.Approximation[i]);
                ApproximationUp[i] = world2local.MultiplyVector(cp.ApproximationUp[i]);
                ApproximationT[i] = world2local.MultiplyVector(cp.ApproximationT[i]);
            }
        }

        public void Restore(CurvySplineSegment cp) {

            Matrix4x4 local2World = cp.Transform.localToWorldMatrix;
           
            // The count comes from the current granularity, not the cached length, and the control
            // point's arrays are overwritten in place.
            int count = cp.Spline.Granularity + 1;

            for (int i = 0; i < count; i++) {
                cp.Approximation[i] = local2World.MultiplyPoint(Approximation[i]);
                cp.ApproximationUp[i] = local2World.MultiplyVector(ApproximationUp[i]);
                cp.ApproximationT[i] = local2World.MultiplyVector(ApproximationT[i]);
            }
        }


    }

}
