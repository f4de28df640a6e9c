// Stand-in for the engine's ParticleSystem: play state, emission by rate and bursts, and a list of particles that move and age; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed partial class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> s_Live = new List<ParticleSystem>();

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_Prewarm;
        [SerializeField] MinMaxCurve m_StartDelay;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxCurve m_StartRotation;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_GravityModifier;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] Transform m_CustomSimulationSpace;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] MinMaxCurve m_RateOverDistance;
        [SerializeField] Burst[] m_Bursts = new Burst[0];

        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] bool m_Emitting;
        [NonSerialized] float m_Time;
        [NonSerialized] float m_DelayLeft;
        [NonSerialized] float m_EmitDebt;
        [NonSerialized] Vector3 m_LastPosition;
        [NonSerialized] List<Particle> m_Particles = new List<Particle>();
        [NonSerialized] bool m_WasActive;

        static ParticleSystem()
        {
            Engine.PostUpdate += Tick;
            Engine.OnReset += () => s_Live.Clear();
        }

        public ParticleSystem()
        {
            s_Live.Add(this);
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                return m_Playing && !m_Paused;
            }
        }

        public bool isPaused
        {
            get { return m_Paused; }
        }

        public bool isStopped
        {
            get
            {
                Sync();
                return !m_Playing && !m_Paused;
            }
        }

        public bool isEmitting
        {
            get
            {
                Sync();
                return m_Playing && !m_Paused && m_Emitting;
            }
        }

        /// <summary>Playback time within the current cycle, in seconds.</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = Mathf.Clamp(value, 0f, m_Duration); }
        }

        public int particleCount
        {
            get { return m_Particles.Count; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set
            {
                Sync();
                m_PlayOnAwake = value;
            }
        }

        public int maxParticles
        {
            get { return m_MaxParticles; }
            set { m_MaxParticles = Mathf.Max(0, value); }
        }

        public ParticleSystemSimulationSpace simulationSpace
        {
            get { return m_SimulationSpace; }
            set { m_SimulationSpace = value; }
        }

        public float startSpeed
        {
            get { return m_StartSpeed.constant; }
            set { m_StartSpeed = value; }
        }

        public float emissionRate
        {
            get { return m_RateOverTime.constantMax; }
            set { m_RateOverTime = value; }
        }

        public void Play()
        {
            Play(true);
        }

        /// <summary>Starts the system from the beginning of its cycle, or resumes it if paused.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Sync();
                if (ps.m_Paused)
                {
                    ps.m_Paused = false;
                }
                else if (!ps.m_Playing)
                {
                    ps.Begin();
                }
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        /// <summary>Stops emitting; the particles alive live out their lifetime unless cleared too.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Sync();
                ps.m_Playing = false;
                ps.m_Paused = false;
                ps.m_Emitting = false;
                ps.m_Time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_Particles.Clear();
                }
            }
        }

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_Playing || ps.m_Particles.Count > 0)
                {
                    ps.m_Paused = true;
                }
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Particles.Clear();
            }
        }

        public void Emit(int count)
        {
            Sync();
            EmitNow(count);
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }

        public void Simulate(float t, bool withChildren)
        {
            Simulate(t, withChildren, true);
        }

        /// <summary>Runs the system forward by t seconds at once, then leaves it paused.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Sync();
                if (restart)
                {
                    ps.m_Particles.Clear();
                    ps.m_Playing = false;
                }
                if (!ps.m_Playing)
                {
                    ps.Begin();
                }
                ps.Step(t * ps.m_SimulationSpeed);
                ps.m_Paused = ps.m_Playing || ps.m_Particles.Count > 0;
            }
        }

        public bool IsAlive()
        {
            return IsAlive(true);
        }

        /// <summary>True while the system emits or has live particles.</summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Sync();
                if (ps.m_Particles.Count > 0 || (ps.m_Playing && ps.m_Emitting))
                {
                    return true;
                }
            }
            return false;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>Replaces the live particles with the first size of these; those with no lifetime left die.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            for (int i = 0; i < size && i < particles.Length && m_Particles.Count < m_MaxParticles; i++)
            {
                if (particles[i].remainingLifetime > 0f)
                {
                    m_Particles.Add(particles[i]);
                }
            }
        }

        List<ParticleSystem> Systems(bool withChildren)
        {
            List<ParticleSystem> list = new List<ParticleSystem>();
            if (withChildren && m_GameObject != null)
            {
                list.AddRange(GetComponentsInChildren<ParticleSystem>(true));
            }
            if (!list.Contains(this))
            {
                list.Insert(0, this);
            }
            return list;
        }

        /// <summary>
        /// Prewarm is stored but never used here. Unity runs a looping system with prewarm through
        /// a whole cycle before it first plays.
        /// </summary>
        void Begin()
        {
            m_Playing = true;
            m_Paused = false;
            m_Emitting = true;
            m_Time = 0f;
            // The delay takes the midpoint of a two-constant range, while Unity picks a random
            // value between the two.
            m_DelayLeft = m_StartDelay.Evaluate(0f, 0.5f);
            m_EmitDebt = 0f;
            m_LastPosition = m_GameObject != null ? transform.position : Vector3.zero;
        }

        // Plays on awake each time the GameObject becomes active; going inactive stops and clears it.
        void Sync()
        {
            if (m_GameObject == null || m_GameObject.m_IsPrefab)
            {
                return;
            }
            bool active = m_GameObject.activeInHierarchy;
            if (active == m_WasActive)
            {
                return;
            }
            m_WasActive = active;
            if (!active)
            {
                m_Playing = m_Paused = m_Emitting = false;
                m_Particles.Clear();
            }
            else if (m_PlayOnAwake && !m_Playing)
            {
                Begin();
            }
        }

        static void Tick()
        {
            foreach (ParticleSystem ps in s_Live.ToArray())
            {
                if (ps.m_Destroyed)
                {
                    s_Live.Remove(ps);
                    continue;
                }
                ps.Sync();
                if (ps.m_WasActive && !ps.m_Paused)
                {
                    ps.Step(Time.deltaTime * ps.m_SimulationSpeed);
                }
            }
        }

        void Step(float dt)
        {
            if (dt <= 0f)
            {
                return;
            }
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                // Particles move only by their start velocity. gravityModifier is kept but never
                // applied, unlike Unity, which pulls them by scaled gravity.
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (m_Playing && m_Emitting)
            {
                if (m_DelayLeft > 0f)
                {
                    m_DelayLeft -= dt;
                    dt = -m_DelayLeft;
                    m_DelayLeft = Mathf.Max(0f, m_DelayLeft);
                }
                float duration = Mathf.Max(0.05f, m_Duration);
                Vector3 position = transform.position;
                float distance = (position - m_LastPosition).magnitude;
                m_LastPosition = position;
                if (m_EmissionEnabled && dt > 0f)
                {
                    m_EmitDebt += m_RateOverDistance.Evaluate(m_Time / duration, 0.5f) * distance;
                }
                while (dt > 0f && m_Emitting)
                {
                    float step = Mathf.Min(dt, duration - m_Time);
                    EmitBetween(m_Time, m_Time + step, duration);
                    m_Time += step;
                    dt -= step;
                    if (m_Time >= duration)
                    {
                        if (m_Looping)
                        {
                            m_Time = 0f;
                        }
                        else
                        {
                            m_Time = duration;
                            m_Emitting = false;
                        }
                    }
                }
            }
            if (m_Playing && !m_Emitting && m_Particles.Count == 0)
            {
                m_Playing = false;
            }
        }

        void EmitBetween(float from, float to, float duration)
        {
            if (!m_EmissionEnabled)
            {
                return;
            }
            m_EmitDebt += m_RateOverTime.Evaluate(from / duration, 0.5f) * (to - from);
            int count = (int)m_EmitDebt;
            m_EmitDebt -= count;
            foreach (Burst b in m_Bursts)
            {
                for (int cycle = 0; cycle < 10000 && (b.cycleCount <= 0 || cycle < b.cycleCount); cycle++)
                {
                    float t = b.time + cycle * b.repeatInterval;
                    if (t >= to || (cycle > 0 && b.repeatInterval <= 0f))
                    {
                        break;
                    }
                    if (t >= from)
                    {
                        count += Mathf.RoundToInt(b.count.Evaluate(from / duration, 0.5f));
                    }
                }
            }
            EmitNow(count);
        }

        void EmitNow(int count)
        {
            bool world = m_SimulationSpace == ParticleSystemSimulationSpace.World;
            float t = m_Time / Mathf.Max(0.05f, m_Duration);
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
            {
                float lifetime = m_StartLifetime.Evaluate(t, 0.5f);
                if (lifetime <= 0f)
                {
                    return;
                }
                Particle p = new Particle();
                // Only World space uses the transform here, so Custom acts as Local, while Unity
                // simulates in customSimulationSpace.
                p.position = world && m_GameObject != null ? transform.position : Vector3.zero;
                // Every particle starts at one point and moves along the forward axis at the
                // midpoint speed. Unity spreads them with the shape module and picks random values
                // within each range.
                p.velocity = (world && m_GameObject != null ? transform.forward : Vector3.forward) * m_StartSpeed.Evaluate(t, 0.5f);
                p.startLifetime = lifetime;
                p.remainingLifetime = lifetime;
                p.startSize = m_StartSize.Evaluate(t, 0.5f);
                p.rotation = m_StartRotation.Evaluate(t, 0.5f) * Mathf.Rad2Deg;
                p.startColor = m_StartColor.Evaluate(t, 0.5f);
                m_Particles.Add(p);
            }
        }
    }
}
