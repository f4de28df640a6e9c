// Stand-in for the engine's ParticleSystem.EmissionModule: the emission rate and bursts, written through to the system.
using System;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        public struct EmissionModule
        {
            readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem)
            {
                m_ParticleSystem = particleSystem;
            }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_ParticleSystem.m_RateOverTime; }
                set { m_ParticleSystem.m_RateOverTime = value; }
            }

            public MinMaxCurve rateOverDistance
            {
                get { return m_ParticleSystem.m_RateOverDistance; }
                set { m_ParticleSystem.m_RateOverDistance = value; }
            }

            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate
            {
                get { return rateOverTime; }
                set { rateOverTime = value; }
            }

            public int burstCount
            {
                get { return m_ParticleSystem.m_Bursts.Length; }
                set { Array.Resize(ref m_ParticleSystem.m_Bursts, Mathf.Max(0, value)); }
            }

            public void SetBursts(Burst[] bursts)
            {
                SetBursts(bursts, bursts != null ? bursts.Length : 0);
            }

            public void SetBursts(Burst[] bursts, int size)
            {
                Burst[] copy = new Burst[size];
                Array.Copy(bursts ?? new Burst[0], copy, Math.Min(size, bursts != null ? bursts.Length : 0));
                m_ParticleSystem.m_Bursts = copy;
            }

            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, m_ParticleSystem.m_Bursts.Length);
                Array.Copy(m_ParticleSystem.m_Bursts, bursts, n);
                return n;
            }
        }
    }
}
