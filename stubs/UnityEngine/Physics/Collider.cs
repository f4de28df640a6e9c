// Stand-in for the engine's Collider: a shape that the physics queries and trigger messages work from; no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] PhysicMaterial m_Material;
        [NonSerialized] bool m_MaterialIsInstance;
        [NonSerialized] bool m_Cached;
        [NonSerialized] PhysicsShape m_Shape;
        [NonSerialized] Vector3 m_KeyA;
        [NonSerialized] Vector3 m_KeyB;
        [NonSerialized] PoseStamp m_Pose;

        public Collider()
        {
            s_All.Add(this);
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody body = (Rigidbody)t.m_GameObject.GetComponent(typeof(Rigidbody));
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public PhysicMaterial sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                m_MaterialIsInstance = false;
            }
        }

        // The collider's own copy of its material, made on first use, as the engine does.
        public PhysicMaterial material
        {
            get
            {
                if (m_Material != null && !m_MaterialIsInstance)
                {
                    m_Material = m_Material.CopyAsInstance();
                    m_MaterialIsInstance = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_MaterialIsInstance = value != null;
            }
        }

        // World-space bounding box; empty while the collider is disabled or its object inactive.
        public Bounds bounds
        {
            get
            {
                PhysicsShape shape;
                if (!IsLive || !GetShape(out shape))
                {
                    return new Bounds();
                }
                return shape.m_Bounds;
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            PhysicsShape shape;
            return GetShape(out shape) ? shape.ClosestPoint(position) : position;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return IsLive && RaycastShape(ray.origin, ray.direction, maxDistance, out hitInfo);
        }

        internal bool IsLive
        {
            get { return !m_Destroyed && m_Enabled && m_GameObject != null && !m_GameObject.m_IsPrefab && m_GameObject.activeInHierarchy; }
        }

        internal bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            PhysicsShape shape;
            float distance;
            Vector3 normal;
            if (!GetShape(out shape) || !shape.Raycast(origin, dir, maxDistance, out distance, out normal))
            {
                return false;
            }
            hitInfo = new RaycastHit(this, origin + dir * distance, normal, distance);
            return true;
        }

        // The collider's shape in world space, worked out again only when it or a parent transform has changed.
        internal bool GetShape(out PhysicsShape shape)
        {
            Vector3 a, b;
            if (!LocalShape(out a, out b))
            {
                shape = new PhysicsShape();
                return false;
            }
            if (m_Pose == null)
            {
                m_Pose = new PoseStamp();
            }
            if (!m_Cached || !a.Equals(m_KeyA) || !b.Equals(m_KeyB) || !m_Pose.Matches(transform))
            {
                m_Shape = BuildShape(transform.localToWorldMatrix, a, b);
                m_KeyA = a;
                m_KeyB = b;
                m_Pose.Record(transform);
                m_Cached = true;
            }
            shape = m_Shape;
            return true;
        }

        // The shape in the object's local space, in two vectors; false when there is none (a plain Collider).
        internal virtual bool LocalShape(out Vector3 a, out Vector3 b)
        {
            a = Vector3.zero;
            b = Vector3.zero;
            return false;
        }

        internal virtual PhysicsShape BuildShape(Matrix4x4 localToWorld, Vector3 a, Vector3 b)
        {
            return new PhysicsShape();
        }
    }
}
