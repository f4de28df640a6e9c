// Stand-in for the engine's Physics: queries worked out from the enabled colliders' shapes, and trigger and
// collision messages after each fixed step; no dynamics.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly Vector3 kDefaultGravity = new Vector3(0f, -9.81f, 0f);
        static Vector3 s_Gravity = kDefaultGravity;
        static bool s_QueriesHitTriggers = true;
        static bool s_AutoSimulation = true;
        static readonly int[] s_IgnoredLayers = new int[32];

        static Physics()
        {
            Engine.OnReset += Reset;
        }

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static bool queriesHitTriggers
        {
            get { return s_QueriesHitTriggers; }
            set { s_QueriesHitTriggers = value; }
        }

        public static bool autoSimulation
        {
            get { return s_AutoSimulation; }
            set { s_AutoSimulation = value; }
        }

        // ---- rays ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Sorted nearest first here, while Unity's RaycastAll promises no order, so callers
            // should not rely on it.
            return Sorted(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction)).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction), results);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return Linecast(start, end, out hitInfo, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = end - start;
            return Raycast(start, dir, out hitInfo, dir.magnitude, layerMask, queryTriggerInteraction);
        }

        // ---- sphere casts ----

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(CastHits(PhysicsShape.Capsule(origin, origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sorted(CastHits(PhysicsShape.Capsule(origin, origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true)).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(CastHits(PhysicsShape.Capsule(origin, origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SphereCastNonAlloc(ray.origin, radius, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);
        }

        // ---- capsule casts ----

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return CapsuleCast(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(CastHits(PhysicsShape.Capsule(point1, point2, radius), direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sorted(CastHits(PhysicsShape.Capsule(point1, point2, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true)).ToArray();
        }

        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(CastHits(PhysicsShape.Capsule(point1, point2, radius), direction, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        // ---- box casts (a default orientation is the identity) ----

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default(Quaternion), float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hitInfo;
            return BoxCast(center, halfExtents, direction, out hitInfo, orientation, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default(Quaternion), float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Closest(CastHits(BoxShape(center, halfExtents, orientation), direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default(Quaternion), float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sorted(CastHits(BoxShape(center, halfExtents, orientation), direction, maxDistance, layerMask, queryTriggerInteraction, true)).ToArray();
        }

        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation = default(Quaternion), float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(CastHits(BoxShape(center, halfExtents, orientation), direction, maxDistance, layerMask, queryTriggerInteraction, true), results);
        }

        // ---- overlaps ----

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Overlapping(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction), results);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(BoxShape(center, halfExtents, orientation), layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Overlapping(BoxShape(center, halfExtents, orientation), layerMask, queryTriggerInteraction), results);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(PhysicsShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction).ToArray();
        }

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(Overlapping(PhysicsShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction), results);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(PhysicsShape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(BoxShape(center, halfExtents, orientation), layerMask, queryTriggerInteraction).Count > 0;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlapping(PhysicsShape.Capsule(start, end, radius), layerMask, queryTriggerInteraction).Count > 0;
        }

        // ---- layer collision matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("layer numbers must be between 0 and 31");
                return;
            }
            if (ignore)
            {
                s_IgnoredLayers[layer1] |= 1 << layer2;
                s_IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                s_IgnoredLayers[layer1] &= ~(1 << layer2);
                s_IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                return false;
            }
            return (s_IgnoredLayers[layer1] & (1 << layer2)) != 0;
        }

        // ---- engine side ----

        internal static void SimulateStep()
        {
            if (s_AutoSimulation)
            {
                PhysicsContacts.Step();
            }
        }

        static void Reset()
        {
            s_Gravity = kDefaultGravity;
            s_QueriesHitTriggers = true;
            s_AutoSimulation = true;
            for (int i = 0; i < 32; i++)
            {
                s_IgnoredLayers[i] = 0;
            }
            PhysicsContacts.Clear();
            Collider.s_All.Clear();
            Rigidbody.s_All.Clear();
        }

        // The enabled colliders of active scene objects in the mask, triggers as the query asks.
        internal static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && s_QueriesHitTriggers);
            List<Collider> list = new List<Collider>();
            Collider.s_All.RemoveAll(c => c.m_Destroyed);
            foreach (Collider collider in Collider.s_All)
            {
                GameObject go = collider.m_GameObject;
                if (collider.enabled && (triggers || !collider.isTrigger) && go != null && !go.m_IsPrefab
                    && (layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy)
                {
                    list.Add(collider);
                }
            }
            return list;
        }

        static List<RaycastHit> RayHits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-12f || !(maxDistance >= 0f))
            {
                return hits;
            }
            Vector3 dir = direction / length;
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                RaycastHit hit;
                if (collider.RaycastShape(origin, dir, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits;
        }

        // Casts that start inside a collider report it at distance 0 with the normal against the cast (the *All
        // and *NonAlloc forms) or skip it (the single-hit forms), as the engine does.
        static List<RaycastHit> CastHits(PhysicsShape caster, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, bool withStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-12f || !(maxDistance >= 0f))
            {
                return hits;
            }
            Vector3 dir = direction / length;
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                PhysicsShape shape;
                if (!collider.GetShape(out shape))
                {
                    continue;
                }
                float distance;
                Vector3 point, normal;
                int result = ShapeQueries.Cast(caster, dir, maxDistance, shape, out distance, out point, out normal);
                if (result == 1)
                {
                    hits.Add(new RaycastHit(collider, point, normal, distance));
                }
                else if (result == 2 && withStartOverlaps)
                {
                    hits.Add(new RaycastHit(collider, Vector3.zero, -dir, 0f));
                }
            }
            return hits;
        }

        static List<Collider> Overlapping(PhysicsShape query, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider collider in Candidates(layerMask, queryTriggerInteraction))
            {
                PhysicsShape shape;
                if (collider.GetShape(out shape) && ShapeQueries.Overlaps(query, shape))
                {
                    found.Add(collider);
                }
            }
            return found;
        }

        static PhysicsShape BoxShape(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f)
            {
                orientation = Quaternion.identity;
            }
            return PhysicsShape.Box(center, orientation, halfExtents);
        }

        static bool Closest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in hits)
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Nearest first, keeping scene order among equal distances.
        static List<RaycastHit> Sorted(List<RaycastHit> hits)
        {
            for (int i = 1; i < hits.Count; i++)
            {
                RaycastHit hit = hits[i];
                int j = i - 1;
                while (j >= 0 && hits[j].distance > hit.distance)
                {
                    hits[j + 1] = hits[j];
                    j--;
                }
                hits[j + 1] = hit;
            }
            return hits;
        }

        static int Fill(List<RaycastHit> found, RaycastHit[] results)
        {
            // NonAlloc hits are sorted nearest first here, so a short array keeps the nearest
            // ones; Unity leaves this order open.
            Sorted(found);
            int count = Mathf.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, count);
            return count;
        }

        static int Fill(List<Collider> found, Collider[] results)
        {
            int count = Mathf.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, count);
            return count;
        }
    }
}
