// Stand-in for the engine's Rigidbody: keeps its settings and records velocity changes; nothing integrates (no dynamics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyInterpolation m_Interpolate;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] Vector3 m_AngularVelocity;
        [NonSerialized] bool m_Sleeping;
        [NonSerialized] internal bool m_DetectCollisions = true;

        public Rigidbody()
        {
            s_All.Add(this);
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = value; }
        }

        public float angularDrag
        {
            get { return m_AngularDrag; }
            set { m_AngularDrag = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public RigidbodyInterpolation interpolation
        {
            get { return m_Interpolate; }
            set { m_Interpolate = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return m_Constraints; }
            set { m_Constraints = value; }
        }

        public CollisionDetectionMode collisionDetectionMode
        {
            get { return m_CollisionDetection; }
            set { m_CollisionDetection = value; }
        }

        public bool detectCollisions
        {
            get { return m_DetectCollisions; }
            set { m_DetectCollisions = value; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set
            {
                m_Velocity = value;
                m_Sleeping = false;
            }
        }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set
            {
                m_AngularVelocity = value;
                m_Sleeping = false;
            }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// The transform jumps at once here, whereas Unity moves the Rigidbody to the given
        /// position during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        /// <summary>
        /// Velocity changes at once here, whereas Unity queues forces and impulses and leaves
        /// velocity as it was until the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!m_IsKinematic)
            {
                m_Velocity += Change(force, mode);
                m_Sleeping = false;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!m_IsKinematic)
            {
                m_AngularVelocity += Change(torque, mode);
                m_Sleeping = false;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        // A push away from the explosion, fading to nothing at its radius (a radius of 0 reaches everywhere).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = position - (explosionPosition - Vector3.up * upwardsModifier);
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce((distance > 1e-6f ? away / distance : Vector3.up) * explosionForce * scale, mode);
        }

        public void Sleep()
        {
            m_Velocity = Vector3.zero;
            m_AngularVelocity = Vector3.zero;
            m_Sleeping = true;
        }

        public void WakeUp()
        {
            m_Sleeping = false;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        Vector3 Change(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    return force * (Time.fixedDeltaTime / m_Mass);
                case ForceMode.Acceleration:
                    return force * Time.fixedDeltaTime;
                case ForceMode.Impulse:
                    return force / m_Mass;
                default:
                    return force;
            }
        }
    }
}
