// Stand-in for the engine's AnimationCurve: keys evaluated as cubic Hermite segments, with wrap modes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        WrapMode m_PreWrapMode = WrapMode.ClampForever;
        WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return Keys.ToArray(); }
            set
            {
                m_Keys = value != null ? new List<Keyframe>(value) : new List<Keyframe>();
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public Keyframe this[int index]
        {
            get { return Keys[index]; }
        }

        public int length { get { return Keys.Count; } }

        public WrapMode preWrapMode { get { return m_PreWrapMode; } set { m_PreWrapMode = value; } }
        public WrapMode postWrapMode { get { return m_PostWrapMode; } set { m_PostWrapMode = value; } }

        List<Keyframe> Keys
        {
            get
            {
                if (m_Keys == null)
                {
                    m_Keys = new List<Keyframe>();
                }
                return m_Keys;
            }
        }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                SmoothTangents(index, 0f);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            List<Keyframe> list = Keys;
            int index = 0;
            while (index < list.Count && list[index].time < key.time)
            {
                index++;
            }
            if (index < list.Count && list[index].time == key.time)
            {
                return -1;
            }
            list.Insert(index, key);
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            List<Keyframe> list = Keys;
            Keyframe old = list[index];
            list.RemoveAt(index);
            int newIndex = AddKey(key);
            if (newIndex < 0)
            {
                key.time = old.time;
                newIndex = AddKey(key);
            }
            return newIndex;
        }

        public void RemoveKey(int index)
        {
            Keys.RemoveAt(index);
        }

        // Weight 0 averages the slopes to both neighbours; an end key points at its one neighbour.
        public void SmoothTangents(int index, float weight)
        {
            List<Keyframe> list = Keys;
            if (list.Count < 2 || index < 0 || index >= list.Count)
            {
                return;
            }
            Keyframe key = list[index];
            float slope;
            if (index == 0)
            {
                slope = Slope(key, list[1]);
            }
            else if (index == list.Count - 1)
            {
                slope = Slope(list[index - 1], key);
            }
            else
            {
                float m1 = Slope(list[index - 1], key);
                float m2 = Slope(key, list[index + 1]);
                slope = (1f + weight) * 0.5f * m1 + (1f - weight) * 0.5f * m2;
            }
            key.inTangent = slope;
            key.outTangent = slope;
            list[index] = key;
        }

        static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return MathF.Abs(dx) > 1e-5f ? (b.value - a.value) / dx : 0f;
        }

        public float Evaluate(float time)
        {
            List<Keyframe> list = Keys;
            if (list.Count == 0)
            {
                return 0f;
            }
            if (list.Count == 1)
            {
                return list[0].value;
            }
            float first = list[0].time;
            float last = list[list.Count - 1].time;
            float span = last - first;
            if (time < first)
            {
                time = Wrap(time, first, span, m_PreWrapMode);
            }
            else if (time > last)
            {
                time = Wrap(time, first, span, m_PostWrapMode);
            }
            if (time <= first)
            {
                return list[0].value;
            }
            if (time >= last)
            {
                return list[list.Count - 1].value;
            }
            int i = 1;
            while (list[i].time < time)
            {
                i++;
            }
            return Hermite(list[i - 1], list[i], time);
        }

        static float Wrap(float time, float first, float span, WrapMode mode)
        {
            if (span <= 0f)
            {
                return first;
            }
            if (mode == WrapMode.Loop)
            {
                return first + Mathf.Repeat(time - first, span);
            }
            if (mode == WrapMode.PingPong)
            {
                return first + Mathf.PingPong(time - first, span);
            }
            return time;
        }

        /// <summary>
        /// Every segment is plain Hermite, so tangent weights have no effect here, unlike Unity,
        /// which honours weighted keys.
        /// </summary>
        static float Hermite(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public override bool Equals(object o)
        {
            return Equals(o as AnimationCurve);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode || length != other.length)
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                if (!Keys[i].Equals(other.Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = length;
            foreach (Keyframe key in Keys)
            {
                hash = hash * 31 + key.time.GetHashCode() ^ key.value.GetHashCode();
            }
            return hash;
        }
    }
}
