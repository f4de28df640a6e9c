using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SplineTests
    {
        /// <summary>
        /// Interpolation and Closed are set before the points go in.
        /// </summary>
        private static CurvySpline Spline(CurvyInterpolation interpolation, bool closed, params Vector3[] points)
        {
            CurvySpline spline = CurvySpline.Create();
            spline.Interpolation = interpolation;
            spline.Closed = closed;
            spline.Add(points);
            return spline;
        }

        private static void Near(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void TwoPointsAreStraightAndABentMiddleIsNot()
        {
            SceneBuilder.Build();
            CurvySpline two = Spline(CurvyInterpolation.CatmullRom, false, Vector3.zero, new Vector3(10f, 0f, 0f));

            Assert.True(two.IsStraightLine());
            Assert.Equal(10f, two.Length, 3);
            Near(Vector3.zero, two.Interpolate(0f), 1e-4f);
            Near(new Vector3(10f, 0f, 0f), two.Interpolate(1f), 1e-4f);
            // On a straight 10 m spline, 5 m is halfway, so TF is 0.5.
            Assert.Equal(0.5f, two.DistanceToTF(5f), 3);

            CurvySpline three = Spline(CurvyInterpolation.Linear, false, Vector3.zero, new Vector3(5f, 0f, 0f), new Vector3(10f, 0f, 0f));
            Assert.True(three.IsStraightLine());
            // Raising the middle point by 1 needs RefreshImmediately before the checks read the
            // new shape.
            three.ControlPoints[1].Position = new Vector3(5f, 1f, 0f);
            three.RefreshImmediately();
            Assert.False(three.IsStraightLine());
            // Two segments of sqrt(5² + 1²) = sqrt(26) each give about 10.198.
            Assert.Equal(2f * Mathf.Sqrt(26f), three.Length, 3);
        }

        [Fact]
        public void ClosestPointPutsItsTargetOnTheNearestEdge()
        {
            SceneBuilder.Build();
            CurvySpline square = Spline(CurvyInterpolation.Linear, true, Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f), new Vector3(0f, 0f, 10f));
            Transform marker = new GameObject("Marker").transform;
            ClosestPoint closest = new GameObject("Probe").AddComponent<ClosestPoint>();
            // The probe is 3 up and 4 out from the edge from (0,0,0) to (10,0,0), at distance 5.
            // Its foot on that edge is (5,0,0).
            closest.transform.position = new Vector3(5f, 3f, -4f);
            closest.Target = square;
            closest.TargetTransform = marker;
            Engine.Frame();

            Near(new Vector3(5f, 0f, 0f), marker.position, 1e-3f);
        }

        [Fact]
        public void LocalCacheCarriesTheApproximationWithAMovedSpline()
        {
            SceneBuilder.Build();
            CurvySpline spline = Spline(CurvyInterpolation.CatmullRom, false, Vector3.zero, new Vector3(10f, 0f, 5f), new Vector3(20f, 0f, 0f), new Vector3(30f, 0f, 10f));
            CurvySplineLocalCache cache = new CurvySplineLocalCache();
            cache.Capture(spline);
            // With AutoRefresh off, moving the transform does not rebuild the spline. The restored
            // cache alone must keep InterpolateFast within 0.05 of Interpolate.
            spline.AutoRefresh = false;
            spline.transform.position = new Vector3(3f, 2f, 1f);
            spline.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Engine.Frame();

            cache.Restore(spline);
            Near(spline.Interpolate(0.3f), spline.InterpolateFast(0.3f), 0.05f);
        }

        [Fact]
        public void BakedSplineMatchesTheSplineThroughItsMatrixAndFindsTheTFOfItsPoints()
        {
            SceneBuilder.Build();
            CurvySpline spline = Spline(CurvyInterpolation.CatmullRom, false, Vector3.zero, new Vector3(10f, 0f, 5f), new Vector3(20f, 0f, 0f), new Vector3(30f, 0f, 10f));
            // The matrix moves 5 up and turns 30° about y at unit scale. That is rigid, so the
            // baked length matches to one decimal place.
            Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0f, 5f, 0f), Quaternion.Euler(0f, 30f, 0f), Vector3.one);
            CurvyBaked baked = new CurvyBaked(spline, matrix);

            Assert.Equal(spline.Length, baked.Length, 1);
            foreach (float tf in new[] { 0f, 0.1f, 0.37f, 0.8f, 1f })
            {
                Vector3 point = matrix.MultiplyPoint(spline.Interpolate(tf));
                Near(point, baked.Interpolate(tf), 0.05f);
                // The nearest-point search must give back the TF each point came from, to three
                // places.
                Assert.Equal(tf, baked.GetNearestPointTFCatmulRom(point), 3);
            }
        }
    }
}
