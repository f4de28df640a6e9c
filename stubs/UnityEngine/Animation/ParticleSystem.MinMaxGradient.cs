// Stand-in for the engine's ParticleSystem.MinMaxGradient: a colour, two colours, a gradient or two gradients.
using System;

namespace UnityEngine
{
    public sealed partial class ParticleSystem
    {
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMin;
            [SerializeField] Gradient m_GradientMax;
            [SerializeField] Color m_ColorMin;
            [SerializeField] Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                this = default(MinMaxGradient);
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                this = default(MinMaxGradient);
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public MinMaxGradient(Gradient gradient)
            {
                this = default(MinMaxGradient);
                m_Mode = ParticleSystemGradientMode.Gradient;
                m_GradientMax = gradient;
            }

            public MinMaxGradient(Gradient min, Gradient max)
            {
                this = default(MinMaxGradient);
                m_Mode = ParticleSystemGradientMode.TwoGradients;
                m_GradientMin = min;
                m_GradientMax = max;
            }

            public ParticleSystemGradientMode mode
            {
                get { return m_Mode; }
                set { m_Mode = value; }
            }

            public Color color
            {
                get { return m_ColorMax; }
                set { m_ColorMax = value; }
            }

            public Color colorMin
            {
                get { return m_ColorMin; }
                set { m_ColorMin = value; }
            }

            public Color colorMax
            {
                get { return m_ColorMax; }
                set { m_ColorMax = value; }
            }

            public Gradient gradient
            {
                get { return m_GradientMax; }
                set { m_GradientMax = value; }
            }

            public Gradient gradientMin
            {
                get { return m_GradientMin; }
                set { m_GradientMin = value; }
            }

            public Gradient gradientMax
            {
                get { return m_GradientMax; }
                set { m_GradientMax = value; }
            }

            public Color Evaluate(float time)
            {
                return Evaluate(time, 1f);
            }

            /// <summary>The colour at a normalized time; lerpFactor picks between the two colours or gradients.</summary>
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.TwoColors:
                        return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                        // A missing gradient gives white in this stub. Unity evaluates the
                        // gradient directly and throws when it is null.
                        return m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoGradients:
                        Color min = m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white;
                        Color max = m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                        return Color.Lerp(min, max, lerpFactor);
                    case ParticleSystemGradientMode.RandomColor:
                        return m_GradientMax != null ? m_GradientMax.Evaluate(lerpFactor) : Color.white;
                    default:
                        return m_ColorMax;
                }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }
    }
}
