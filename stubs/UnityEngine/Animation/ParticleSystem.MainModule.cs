// Stand-in for the engine's ParticleSystem.MainModule: the system's main settings, read and written through to it.
namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct MainModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public float duration
            {
                get { return m_ParticleSystem.m_Duration; }
                // This stub accepts a new duration while the system plays. Unity refuses it then
                // and logs an error until the system has stopped and its particles are gone.
                set { m_ParticleSystem.m_Duration = Mathf.Max(0.05f, value); }
            }

            public bool loop
            {
                get { return m_ParticleSystem.m_Looping; }
                set { m_ParticleSystem.m_Looping = value; }
            }

            public bool prewarm
            {
                get { return m_ParticleSystem.m_Prewarm; }
                set { m_ParticleSystem.m_Prewarm = value; }
            }

            public MinMaxCurve startDelay
            {
                get { return m_ParticleSystem.m_StartDelay; }
                set { m_ParticleSystem.m_StartDelay = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_ParticleSystem.m_StartLifetime; }
                set { m_ParticleSystem.m_StartLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return m_ParticleSystem.m_StartSpeed; }
                set { m_ParticleSystem.m_StartSpeed = value; }
            }

            public MinMaxCurve startSize
            {
                get { return m_ParticleSystem.m_StartSize; }
                set { m_ParticleSystem.m_StartSize = value; }
            }

            public MinMaxCurve startRotation
            {
                get { return m_ParticleSystem.m_StartRotation; }
                set { m_ParticleSystem.m_StartRotation = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_ParticleSystem.m_StartColor; }
                set { m_ParticleSystem.m_StartColor = value; }
            }

            public MinMaxCurve gravityModifier
            {
                get { return m_ParticleSystem.m_GravityModifier; }
                set { m_ParticleSystem.m_GravityModifier = value; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return m_ParticleSystem.m_SimulationSpace; }
                set { m_ParticleSystem.m_SimulationSpace = value; }
            }

            public Transform customSimulationSpace
            {
                get { return m_ParticleSystem.m_CustomSimulationSpace; }
                set { m_ParticleSystem.m_CustomSimulationSpace = value; }
            }

            public float simulationSpeed
            {
                get { return m_ParticleSystem.m_SimulationSpeed; }
                set { m_ParticleSystem.m_SimulationSpeed = value; }
            }

            public ParticleSystemScalingMode scalingMode
            {
                get { return m_ParticleSystem.m_ScalingMode; }
                set { m_ParticleSystem.m_ScalingMode = value; }
            }

            public bool playOnAwake
            {
                get { return m_ParticleSystem.m_PlayOnAwake; }
                set { m_ParticleSystem.m_PlayOnAwake = value; }
            }

            public int maxParticles
            {
                get { return m_ParticleSystem.m_MaxParticles; }
                set { m_ParticleSystem.m_MaxParticles = Mathf.Max(0, value); }
            }
        }
    }
}
