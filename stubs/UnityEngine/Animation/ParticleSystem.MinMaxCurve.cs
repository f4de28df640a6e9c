// Stand-in for the engine's ParticleSystem.MinMaxCurve: a constant, two constants, a curve or two curves.
using System;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_CurveMultiplier;
            [SerializeField] AnimationCurve m_CurveMin;
            [SerializeField] AnimationCurve m_CurveMax;
            [SerializeField] float m_ConstantMin;
            [SerializeField] float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                this = default(MinMaxCurve);
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                this = default(MinMaxCurve);
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                this = default(MinMaxCurve);
                m_Mode = ParticleSystemCurveMode.Curve;
                m_CurveMultiplier = multiplier;
                m_CurveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
            {
                this = default(MinMaxCurve);
                m_Mode = ParticleSystemCurveMode.TwoCurves;
                m_CurveMultiplier = multiplier;
                m_CurveMin = min;
                m_CurveMax = max;
            }

            public ParticleSystemCurveMode mode
            {
                get { return m_Mode; }
                set { m_Mode = value; }
            }

            public float constant
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public float constantMin
            {
                get { return m_ConstantMin; }
                set { m_ConstantMin = value; }
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            public AnimationCurve curve
            {
                get { return m_CurveMax; }
                set { m_CurveMax = value; }
            }

            public AnimationCurve curveMin
            {
                get { return m_CurveMin; }
                set { m_CurveMin = value; }
            }

            public AnimationCurve curveMax
            {
                get { return m_CurveMax; }
                set { m_CurveMax = value; }
            }

            public float curveMultiplier
            {
                get { return m_CurveMultiplier; }
                set { m_CurveMultiplier = value; }
            }

            public float Evaluate(float time)
            {
                return Evaluate(time, 1f);
            }

            /// <summary>The value at a normalized time; lerpFactor picks between the two constants or curves.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.TwoConstants:
                        return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                        // With no curve set, this stub returns the multiplier or zero. Unity
                        // evaluates the curves directly and throws when one is null.
                        return m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_CurveMultiplier : m_CurveMultiplier;
                    case ParticleSystemCurveMode.TwoCurves:
                        float min = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f;
                        float max = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(min, max, lerpFactor) * m_CurveMultiplier;
                    default:
                        return m_ConstantMax;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }
    }
}
