// Physics stand-in: the local poses of a transform and its parents, to tell when a cached world shape is stale.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class PoseStamp
    {
        readonly List<Transform> m_Chain = new List<Transform>();
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Quaternion> m_Rotations = new List<Quaternion>();
        readonly List<Vector3> m_Scales = new List<Vector3>();

        internal bool Matches(Transform t)
        {
            int i = 0;
            for (; t != null; t = t.m_Parent, i++)
            {
                if (i >= m_Chain.Count || !ReferenceEquals(m_Chain[i], t)
                    || !t.localPosition.Equals(m_Positions[i]) || !t.localRotation.Equals(m_Rotations[i]) || !t.localScale.Equals(m_Scales[i]))
                {
                    return false;
                }
            }
            return i == m_Chain.Count;
        }

        internal void Record(Transform t)
        {
            m_Chain.Clear();
            m_Positions.Clear();
            m_Rotations.Clear();
            m_Scales.Clear();
            for (; t != null; t = t.m_Parent)
            {
                m_Chain.Add(t);
                m_Positions.Add(t.localPosition);
                m_Rotations.Add(t.localRotation);
                m_Scales.Add(t.localScale);
            }
        }
    }
}
