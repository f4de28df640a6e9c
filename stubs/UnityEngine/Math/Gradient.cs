// Stand-in for the engine's Gradient: colour and alpha keys blended over time 0..1.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        GradientMode m_Mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get { return m_ColorKeys != null ? (GradientColorKey[])m_ColorKeys.Clone() : new GradientColorKey[0]; }
            set { m_ColorKeys = SortedColorKeys(value); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return m_AlphaKeys != null ? (GradientAlphaKey[])m_AlphaKeys.Clone() : new GradientAlphaKey[0]; }
            set { m_AlphaKeys = SortedAlphaKeys(value); }
        }

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        /// <summary>
        /// This stub takes any number of keys, while Unity allows at most eight colour and eight
        /// alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortedColorKeys(colorKeys);
            m_AlphaKeys = SortedAlphaKeys(alphaKeys);
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = m_ColorKeys;
            if (ck != null && ck.Length > 0)
            {
                int i = Segment(ck.Length, k => ck[k].time, time);
                if (i < 0)
                {
                    c = ck[0].color;
                }
                else if (i >= ck.Length - 1)
                {
                    c = ck[ck.Length - 1].color;
                }
                else if (m_Mode == GradientMode.Fixed)
                {
                    c = time <= ck[i].time ? ck[i].color : ck[i + 1].color;
                }
                else
                {
                    c = Color.LerpUnclamped(ck[i].color, ck[i + 1].color, Fraction(ck[i].time, ck[i + 1].time, time));
                }
            }
            float alpha = 1f;
            GradientAlphaKey[] ak = m_AlphaKeys;
            if (ak != null && ak.Length > 0)
            {
                int i = Segment(ak.Length, k => ak[k].time, time);
                if (i < 0)
                {
                    alpha = ak[0].alpha;
                }
                else if (i >= ak.Length - 1)
                {
                    alpha = ak[ak.Length - 1].alpha;
                }
                else if (m_Mode == GradientMode.Fixed)
                {
                    alpha = time <= ak[i].time ? ak[i].alpha : ak[i + 1].alpha;
                }
                else
                {
                    alpha = Mathf.LerpUnclamped(ak[i].alpha, ak[i + 1].alpha, Fraction(ak[i].time, ak[i + 1].time, time));
                }
            }
            c.a = alpha;
            return c;
        }

        // Index of the last key at or before time: -1 before the first key.
        static int Segment(int count, Func<int, float> timeOf, float time)
        {
            int i = -1;
            while (i + 1 < count && timeOf(i + 1) <= time)
            {
                i++;
            }
            return i;
        }

        static float Fraction(float t0, float t1, float time)
        {
            return t1 > t0 ? (time - t0) / (t1 - t0) : 0f;
        }

        static GradientColorKey[] SortedColorKeys(GradientColorKey[] keys)
        {
            GradientColorKey[] copy = keys != null ? (GradientColorKey[])keys.Clone() : new GradientColorKey[0];
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        static GradientAlphaKey[] SortedAlphaKeys(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] copy = keys != null ? (GradientAlphaKey[])keys.Clone() : new GradientAlphaKey[0];
            Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
            return copy;
        }

        public override bool Equals(object o)
        {
            return Equals(o as Gradient);
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            GradientColorKey[] colors = colorKeys;
            GradientColorKey[] otherColors = other.colorKeys;
            GradientAlphaKey[] alphas = alphaKeys;
            GradientAlphaKey[] otherAlphas = other.alphaKeys;
            if (m_Mode != other.m_Mode || colors.Length != otherColors.Length || alphas.Length != otherAlphas.Length)
            {
                return false;
            }
            for (int i = 0; i < colors.Length; i++)
            {
                if (!colors[i].Equals(otherColors[i]))
                {
                    return false;
                }
            }
            for (int i = 0; i < alphas.Length; i++)
            {
                if (!alphas[i].Equals(otherAlphas[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return colorKeys.Length * 31 + alphaKeys.Length;
        }
    }
}
