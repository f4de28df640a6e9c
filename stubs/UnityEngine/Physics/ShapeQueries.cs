// Physics stand-in: distances, overlaps and sweeps between two world shapes (capsules, spheres and oriented boxes).
namespace UnityEngine
{
    internal static class ShapeQueries
    {
        const float kGolden = 0.381966f;

        internal static bool Overlaps(PhysicsShape a, PhysicsShape b)
        {
            if (!a.m_Bounds.Intersects(b.m_Bounds))
            {
                return false;
            }
            if (a.m_IsBox && b.m_IsBox)
            {
                float enter, exit;
                Vector3 axis;
                return SweepBoxes(a, Vector3.zero, b, out enter, out exit, out axis);
            }
            Vector3 pa, pb;
            return CoreDistance(a, b, out pa, out pb) <= a.m_Radius + b.m_Radius;
        }

        // Where two overlapping shapes touch, with the normal pointing from b towards a.
        internal static void Contact(PhysicsShape a, PhysicsShape b, out Vector3 point, out Vector3 normal)
        {
            if (a.m_IsBox && b.m_IsBox)
            {
                point = b.ClosestPointOnBox(a.m_A);
                normal = a.m_A - point;
                if (normal.sqrMagnitude < 1e-12f)
                {
                    normal = a.m_A - b.m_A;
                }
            }
            else
            {
                Vector3 pa, pb;
                CoreDistance(a, b, out pa, out pb);
                normal = pa - pb;
                point = pb + normal.normalized * b.m_Radius;
            }
            normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : Vector3.up;
        }

        // Distance between the cores (segment or box) of two shapes, not both boxes, with the nearest points.
        internal static float CoreDistance(PhysicsShape a, PhysicsShape b, out Vector3 pa, out Vector3 pb)
        {
            if (a.m_IsBox)
            {
                return SegmentBox(b.m_A, b.m_B, a, out pb, out pa);
            }
            if (b.m_IsBox)
            {
                return SegmentBox(a.m_A, a.m_B, b, out pa, out pb);
            }
            return SegmentSegment(a.m_A, a.m_B, b.m_A, b.m_B, out pa, out pb);
        }

        // Sweeps caster along dir (unit): 0 no hit, 1 hit at distance, 2 overlapping at the start.
        internal static int Cast(PhysicsShape caster, Vector3 dir, float maxDistance, PhysicsShape target, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = Vector3.zero;
            normal = -dir;
            // Only the stretch of the path where the two bounding boxes meet can hold a contact.
            Bounds tb = target.m_Bounds;
            tb.extents += caster.m_Bounds.extents;
            float lo, hi;
            if (!Slab(caster.m_Bounds.center, dir, tb, out lo, out hi) || hi < 0f || lo > maxDistance)
            {
                return 0;
            }
            if (Overlaps(caster, target))
            {
                return 2;
            }
            if (caster.m_IsBox && target.m_IsBox)
            {
                return CastBoxes(caster, dir, maxDistance, target, out distance, out point, out normal);
            }
            lo = Mathf.Max(lo, 0f);
            hi = Mathf.Min(hi, maxDistance);
            // The gap along a straight path is convex: find a time of contact, then bisect back to the first one.
            float hit;
            if (Gap(caster, dir, target, lo) <= 0f)
            {
                hit = lo;
            }
            else if (Gap(caster, dir, target, hi) <= 0f)
            {
                hit = hi;
            }
            else if (!FindContact(caster, dir, target, lo, hi, out hit))
            {
                return 0;
            }
            for (int i = 0; i < 48 && hit - lo > 1e-6f; i++)
            {
                float mid = (lo + hit) * 0.5f;
                if (mid <= lo || mid >= hit)
                {
                    break;
                }
                if (Gap(caster, dir, target, mid) <= 0f)
                {
                    hit = mid;
                }
                else
                {
                    lo = mid;
                }
            }
            Vector3 pc, pt;
            CoreDistance(caster.Moved(dir * lo), target, out pc, out pt);
            normal = pc - pt;
            normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : -dir;
            point = pt + normal * target.m_Radius;
            distance = lo;
            return 1;
        }

        static float Gap(PhysicsShape caster, Vector3 dir, PhysicsShape target, float t)
        {
            Vector3 pa, pb;
            return CoreDistance(caster.Moved(dir * t), target, out pa, out pb) - caster.m_Radius - target.m_Radius;
        }

        // Golden-section search for the least gap, stopping as soon as the shapes touch.
        static bool FindContact(PhysicsShape caster, Vector3 dir, PhysicsShape target, float lo, float hi, out float hit)
        {
            float x1 = lo + kGolden * (hi - lo);
            float x2 = hi - kGolden * (hi - lo);
            float f1 = Gap(caster, dir, target, x1);
            float f2 = Gap(caster, dir, target, x2);
            for (int i = 0; i < 64; i++)
            {
                if (f1 <= 0f || f2 <= 0f)
                {
                    hit = f1 <= 0f ? x1 : x2;
                    return true;
                }
                if (hi - lo < 1e-6f)
                {
                    break;
                }
                if (f1 < f2)
                {
                    hi = x2;
                    x2 = x1;
                    f2 = f1;
                    x1 = lo + kGolden * (hi - lo);
                    f1 = Gap(caster, dir, target, x1);
                }
                else
                {
                    lo = x1;
                    x1 = x2;
                    f1 = f2;
                    x2 = hi - kGolden * (hi - lo);
                    f2 = Gap(caster, dir, target, x2);
                }
            }
            hit = 0f;
            return false;
        }

        static int CastBoxes(PhysicsShape caster, Vector3 dir, float maxDistance, PhysicsShape target, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = Vector3.zero;
            normal = -dir;
            float enter, exit;
            Vector3 axis;
            if (!SweepBoxes(caster, dir, target, out enter, out exit, out axis) || exit < 0f || enter > maxDistance)
            {
                return 0;
            }
            if (enter <= 0f)
            {
                return 2;
            }
            normal = axis;
            point = target.ClosestPointOnBox(caster.Moved(dir * enter).BoxSupport(-normal));
            distance = enter;
            return 1;
        }

        // Separating axes for two boxes, b still and a moving at velocity v: the span of time they overlap on
        // every axis, and the normal (from b towards a) of the axis that closes last.
        static bool SweepBoxes(PhysicsShape a, Vector3 v, PhysicsShape b, out float enter, out float exit, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            normal = -v;
            Vector3 between = b.m_A - a.m_A;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis;
                if (k < 3)
                {
                    axis = Axis(a, k);
                }
                else if (k < 6)
                {
                    axis = Axis(b, k - 3);
                }
                else
                {
                    axis = Vector3.Cross(Axis(a, (k - 6) / 3), Axis(b, (k - 6) % 3));
                    if (axis.sqrMagnitude < 1e-6f)
                    {
                        continue;
                    }
                    axis.Normalize();
                }
                float r = Radius(a, axis) + Radius(b, axis);
                float c = Vector3.Dot(between, axis);
                float s = Vector3.Dot(v, axis);
                if (Mathf.Abs(s) < 1e-9f)
                {
                    if (Mathf.Abs(c) > r)
                    {
                        return false;
                    }
                    continue;
                }
                // Overlap on this axis while |c - t s| <= r.
                float t0 = (c - r) / s;
                float t1 = (c + r) / s;
                if (t0 > t1)
                {
                    float t = t0;
                    t0 = t1;
                    t1 = t;
                }
                if (t0 > enter)
                {
                    enter = t0;
                    normal = c - t0 * s > 0f ? -axis : axis;
                }
                exit = Mathf.Min(exit, t1);
                if (enter > exit)
                {
                    return false;
                }
            }
            return true;
        }

        static Vector3 Axis(PhysicsShape box, int i)
        {
            return i == 0 ? box.m_AxisX : i == 1 ? box.m_AxisY : box.m_AxisZ;
        }

        static float Radius(PhysicsShape box, Vector3 axis)
        {
            return box.m_Half.x * Mathf.Abs(Vector3.Dot(box.m_AxisX, axis))
                + box.m_Half.y * Mathf.Abs(Vector3.Dot(box.m_AxisY, axis))
                + box.m_Half.z * Mathf.Abs(Vector3.Dot(box.m_AxisZ, axis));
        }

        // Times at which a ray from origin along dir is inside an axis-aligned box (lo may be negative).
        static bool Slab(Vector3 origin, Vector3 dir, Bounds box, out float lo, out float hi)
        {
            lo = float.NegativeInfinity;
            hi = float.PositiveInfinity;
            Vector3 min = box.min;
            Vector3 max = box.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i];
                float t2 = (max[i] - origin[i]) / dir[i];
                lo = Mathf.Max(lo, Mathf.Min(t1, t2));
                hi = Mathf.Min(hi, Mathf.Max(t1, t2));
            }
            return lo <= hi;
        }

        // Nearest points of segments p1-q1 and p2-q2 (Ericson, Real-Time Collision Detection 5.1.9).
        static float SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1;
            Vector3 d2 = q2 - p2;
            Vector3 r = p1 - p2;
            float a = Vector3.Dot(d1, d1);
            float e = Vector3.Dot(d2, d2);
            float f = Vector3.Dot(d2, r);
            float s = 0f;
            float t = 0f;
            if (a <= 1e-12f && e <= 1e-12f)
            {
            }
            else if (a <= 1e-12f)
            {
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f)
                {
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
            return (c1 - c2).magnitude;
        }

        // Nearest points of segment p-q and a box; the distance to a box is convex along the segment.
        static float SegmentBox(Vector3 p, Vector3 q, PhysicsShape box, out Vector3 onSegment, out Vector3 onBox)
        {
            Vector3 d = q - p;
            float lo = 0f;
            float hi = 1f;
            if (d.sqrMagnitude > 1e-12f)
            {
                float x1 = kGolden;
                float x2 = 1f - kGolden;
                float f1 = BoxGap2(p + d * x1, box);
                float f2 = BoxGap2(p + d * x2, box);
                for (int i = 0; i < 40 && (f1 > 0f || f2 > 0f); i++)
                {
                    if (f1 < f2)
                    {
                        hi = x2;
                        x2 = x1;
                        f2 = f1;
                        x1 = lo + kGolden * (hi - lo);
                        f1 = BoxGap2(p + d * x1, box);
                    }
                    else
                    {
                        lo = x1;
                        x1 = x2;
                        f1 = f2;
                        x2 = hi - kGolden * (hi - lo);
                        f2 = BoxGap2(p + d * x2, box);
                    }
                }
                float s = f1 < f2 ? x1 : x2;
                float best = Mathf.Min(f1, f2);
                if (BoxGap2(p, box) < best)
                {
                    s = 0f;
                    best = BoxGap2(p, box);
                }
                if (BoxGap2(q, box) < best)
                {
                    s = 1f;
                }
                onSegment = p + d * s;
            }
            else
            {
                onSegment = p;
            }
            onBox = box.ClosestPointOnBox(onSegment);
            return (onSegment - onBox).magnitude;
        }

        static float BoxGap2(Vector3 p, PhysicsShape box)
        {
            return (p - box.ClosestPointOnBox(p)).sqrMagnitude;
        }
    }
}
