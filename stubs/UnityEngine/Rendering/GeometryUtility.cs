// Stand-in for the engine's GeometryUtility: real frustum planes and plane-box tests.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        }

        /// <summary>Left, right, bottom, top, near and far planes of a world-to-clip matrix, normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Vector4 x = worldToProjectionMatrix.GetRow(0);
            Vector4 y = worldToProjectionMatrix.GetRow(1);
            Vector4 z = worldToProjectionMatrix.GetRow(2);
            Vector4 w = worldToProjectionMatrix.GetRow(3);
            return new Plane[]
            {
                MakePlane(w + x),
                MakePlane(w - x),
                MakePlane(w + y),
                MakePlane(w - y),
                MakePlane(w + z),
                MakePlane(w - z)
            };
        }

        static Plane MakePlane(Vector4 p)
        {
            Vector3 n = new Vector3(p.x, p.y, p.z);
            float length = n.magnitude;
            return length > 0f ? new Plane(n / length, p.w / length) : new Plane(Vector3.up, 0f);
        }

        /// <summary>False when the box lies wholly behind any one plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
                if (Vector3.Dot(n, c) + plane.distance + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
