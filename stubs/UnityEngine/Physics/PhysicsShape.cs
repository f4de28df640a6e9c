// Physics stand-in: a collider's shape in world space, a capsule (a sphere when its ends meet) or an oriented box.
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        internal bool m_IsBox;
        internal Vector3 m_A;
        internal Vector3 m_B;
        internal float m_Radius;
        internal Vector3 m_AxisX;
        internal Vector3 m_AxisY;
        internal Vector3 m_AxisZ;
        internal Vector3 m_Half;
        internal Bounds m_Bounds;

        internal static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius)
        {
            PhysicsShape s = new PhysicsShape();
            s.m_A = a;
            s.m_B = b;
            s.m_Radius = Mathf.Abs(radius);
            s.m_Bounds = s.WorkOutBounds();
            return s;
        }

        internal static PhysicsShape Box(Vector3 center, Quaternion rotation, Vector3 halfExtents)
        {
            PhysicsShape s = new PhysicsShape();
            s.m_IsBox = true;
            s.m_A = center;
            s.m_B = center;
            s.m_AxisX = rotation * Vector3.right;
            s.m_AxisY = rotation * Vector3.up;
            s.m_AxisZ = rotation * Vector3.forward;
            s.m_Half = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            s.m_Bounds = s.WorkOutBounds();
            return s;
        }

        // A local box under a transform: the matrix columns give the world axes and their scale.
        internal static PhysicsShape Box(Matrix4x4 localToWorld, Vector3 localCenter, Vector3 localHalfExtents)
        {
            PhysicsShape s = new PhysicsShape();
            s.m_IsBox = true;
            s.m_A = localToWorld.MultiplyPoint3x4(localCenter);
            s.m_B = s.m_A;
            float sx, sy, sz;
            s.m_AxisX = Column(localToWorld, Vector3.right, out sx);
            s.m_AxisY = Column(localToWorld, Vector3.up, out sy);
            s.m_AxisZ = Column(localToWorld, Vector3.forward, out sz);
            s.m_Half = new Vector3(Mathf.Abs(localHalfExtents.x) * sx, Mathf.Abs(localHalfExtents.y) * sy, Mathf.Abs(localHalfExtents.z) * sz);
            s.m_Bounds = s.WorkOutBounds();
            return s;
        }

        internal static Vector3 Column(Matrix4x4 m, Vector3 localAxis, out float scale)
        {
            Vector3 v = m.MultiplyVector(localAxis);
            scale = v.magnitude;
            return scale > 1e-12f ? v / scale : localAxis;
        }

        internal PhysicsShape Moved(Vector3 offset)
        {
            PhysicsShape s = this;
            s.m_A += offset;
            s.m_B += offset;
            s.m_Bounds.center += offset;
            return s;
        }

        Bounds WorkOutBounds()
        {
            if (m_IsBox)
            {
                Vector3 e = new Vector3(
                    Mathf.Abs(m_AxisX.x) * m_Half.x + Mathf.Abs(m_AxisY.x) * m_Half.y + Mathf.Abs(m_AxisZ.x) * m_Half.z,
                    Mathf.Abs(m_AxisX.y) * m_Half.x + Mathf.Abs(m_AxisY.y) * m_Half.y + Mathf.Abs(m_AxisZ.y) * m_Half.z,
                    Mathf.Abs(m_AxisX.z) * m_Half.x + Mathf.Abs(m_AxisY.z) * m_Half.y + Mathf.Abs(m_AxisZ.z) * m_Half.z);
                return new Bounds(m_A, e * 2f);
            }
            Bounds b = new Bounds();
            Vector3 r = new Vector3(m_Radius, m_Radius, m_Radius);
            b.SetMinMax(Vector3.Min(m_A, m_B) - r, Vector3.Max(m_A, m_B) + r);
            return b;
        }

        internal Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - m_A;
            return new Vector3(Vector3.Dot(d, m_AxisX), Vector3.Dot(d, m_AxisY), Vector3.Dot(d, m_AxisZ));
        }

        internal Vector3 FromLocal(Vector3 p)
        {
            return m_A + m_AxisX * p.x + m_AxisY * p.y + m_AxisZ * p.z;
        }

        internal Vector3 ClosestPointOnBox(Vector3 p)
        {
            Vector3 l = ToLocal(p);
            l.x = Mathf.Clamp(l.x, -m_Half.x, m_Half.x);
            l.y = Mathf.Clamp(l.y, -m_Half.y, m_Half.y);
            l.z = Mathf.Clamp(l.z, -m_Half.z, m_Half.z);
            return FromLocal(l);
        }

        internal Vector3 ClosestPointOnSegment(Vector3 p)
        {
            Vector3 ab = m_B - m_A;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f)
            {
                return m_A;
            }
            return m_A + ab * Mathf.Clamp01(Vector3.Dot(p - m_A, ab) / len2);
        }

        // The point of the shape nearest p: p itself when it is inside.
        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (m_IsBox)
            {
                return ClosestPointOnBox(p);
            }
            Vector3 q = ClosestPointOnSegment(p);
            Vector3 d = p - q;
            if (d.sqrMagnitude <= m_Radius * m_Radius)
            {
                return p;
            }
            return q + d.normalized * m_Radius;
        }

        // Exact ray test; a ray that starts inside the shape hits nothing, as in the engine.
        internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            if (m_IsBox)
            {
                return RayBox(origin, dir, maxDistance, out distance, out normal);
            }
            return RayCapsule(origin, dir, maxDistance, out distance, out normal);
        }

        bool RayBox(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = ToLocal(origin);
            Vector3 d = new Vector3(Vector3.Dot(dir, m_AxisX), Vector3.Dot(dir, m_AxisY), Vector3.Dot(dir, m_AxisZ));
            if (Mathf.Abs(o.x) <= m_Half.x && Mathf.Abs(o.y) <= m_Half.y && Mathf.Abs(o.z) <= m_Half.z)
            {
                return false;
            }
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (Mathf.Abs(o[i]) > m_Half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-m_Half[i] - o[i]) / d[i];
                float t2 = (m_Half[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Mathf.Min(exit, t2);
                if (enter > exit)
                {
                    return false;
                }
            }
            if (axis < 0 || enter < 0f || enter > maxDistance)
            {
                return false;
            }
            Vector3 a = axis == 0 ? m_AxisX : axis == 1 ? m_AxisY : m_AxisZ;
            normal = d[axis] > 0f ? -a : a;
            distance = enter;
            return true;
        }

        bool RayCapsule(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float r2 = m_Radius * m_Radius;
            if ((origin - ClosestPointOnSegment(origin)).sqrMagnitude <= r2)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            Vector3 ab = m_B - m_A;
            Vector3 ao = origin - m_A;
            float abab = Vector3.Dot(ab, ab);
            if (abab > 1e-12f)
            {
                // Side of the cylinder: |(ao + t dir) minus its part along ab| = r.
                float abd = Vector3.Dot(ab, dir);
                float abao = Vector3.Dot(ab, ao);
                float a = abab - abd * abd;
                float b = abab * Vector3.Dot(dir, ao) - abd * abao;
                float c = abab * Vector3.Dot(ao, ao) - abao * abao - r2 * abab;
                float disc = b * b - a * c;
                if (a > 1e-12f && disc >= 0f)
                {
                    float t = (-b - MathF.Sqrt(disc)) / a;
                    float s = (abao + t * abd) / abab;
                    if (t >= 0f && s >= 0f && s <= 1f)
                    {
                        best = t;
                    }
                }
            }
            best = Mathf.Min(best, RaySphere(origin, dir, m_A, r2));
            best = Mathf.Min(best, RaySphere(origin, dir, m_B, r2));
            if (float.IsPositiveInfinity(best) || best > maxDistance)
            {
                return false;
            }
            Vector3 p = origin + dir * best;
            normal = (p - ClosestPointOnSegment(p)).normalized;
            distance = best;
            return true;
        }

        static float RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float r2)
        {
            Vector3 oc = origin - center;
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - (oc.sqrMagnitude - r2);
            if (disc < 0f)
            {
                return float.PositiveInfinity;
            }
            float t = -b - MathF.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        // The point of a box farthest along dir, taking the middle of a face or edge that faces it squarely.
        internal Vector3 BoxSupport(Vector3 dir)
        {
            Vector3 l = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float d = Vector3.Dot(i == 0 ? m_AxisX : i == 1 ? m_AxisY : m_AxisZ, dir);
                l[i] = Mathf.Abs(d) < 1e-4f ? 0f : Mathf.Sign(d) * m_Half[i];
            }
            return FromLocal(l);
        }
    }
}
