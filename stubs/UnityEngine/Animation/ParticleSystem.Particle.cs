// Stand-in for the engine's ParticleSystem.Particle: one live particle as GetParticles and SetParticles see it.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct Particle
        {
            Vector3 m_Position;
            Vector3 m_Velocity;
            float m_Rotation;
            float m_AngularVelocity;
            float m_StartSize;
            Color32 m_StartColor;
            uint m_RandomSeed;
            float m_Lifetime;
            float m_StartLifetime;

            public Vector3 position
            {
                get { return m_Position; }
                set { m_Position = value; }
            }

            public Vector3 velocity
            {
                get { return m_Velocity; }
                set { m_Velocity = value; }
            }

            public float rotation
            {
                get { return m_Rotation; }
                set { m_Rotation = value; }
            }

            public float angularVelocity
            {
                get { return m_AngularVelocity; }
                set { m_AngularVelocity = value; }
            }

            public float startSize
            {
                get { return m_StartSize; }
                set { m_StartSize = value; }
            }

            public Color32 startColor
            {
                get { return m_StartColor; }
                set { m_StartColor = value; }
            }

            public uint randomSeed
            {
                get { return m_RandomSeed; }
                set { m_RandomSeed = value; }
            }

            /// <summary>Seconds the particle has left; it dies at zero.</summary>
            public float remainingLifetime
            {
                get { return m_Lifetime; }
                set { m_Lifetime = value; }
            }

            public float startLifetime
            {
                get { return m_StartLifetime; }
                set { m_StartLifetime = value; }
            }
        }
    }
}
