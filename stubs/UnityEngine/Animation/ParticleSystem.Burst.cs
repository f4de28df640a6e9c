// Stand-in for the engine's ParticleSystem.Burst: a count of particles emitted at a time of the system's cycle.
using System;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        [Serializable]
        public struct Burst
        {
            [SerializeField] float m_Time;
            [SerializeField] MinMaxCurve m_Count;
            [SerializeField] int m_CycleCount;
            [SerializeField] float m_RepeatInterval;

            public Burst(float time, short count) : this(time, new MinMaxCurve(count))
            {
            }

            public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount))
            {
            }

            public Burst(float time, MinMaxCurve count)
            {
                m_Time = time;
                m_Count = count;
                m_CycleCount = 1;
                m_RepeatInterval = 0.01f;
            }

            public float time
            {
                get { return m_Time; }
                set { m_Time = value; }
            }

            public MinMaxCurve count
            {
                get { return m_Count; }
                set { m_Count = value; }
            }

            public short minCount
            {
                get { return (short)m_Count.constantMin; }
                set { m_Count.constantMin = value; }
            }

            public short maxCount
            {
                get { return (short)m_Count.constantMax; }
                set { m_Count.constantMax = value; }
            }

            /// <summary>How many times the burst goes off, repeatInterval apart; 0 for every interval of the cycle.</summary>
            public int cycleCount
            {
                get { return m_CycleCount; }
                set { m_CycleCount = value; }
            }

            public float repeatInterval
            {
                get { return m_RepeatInterval; }
                set { m_RepeatInterval = value; }
            }
        }
    }
}
