// Stand-in for the engine's BoneWeight: up to four bone indices and weights for one vertex.
using System;

namespace UnityEngine
{
    public struct BoneWeight : IEquatable<BoneWeight>
    {
        float m_Weight0;
        float m_Weight1;
        float m_Weight2;
        float m_Weight3;
        int m_BoneIndex0;
        int m_BoneIndex1;
        int m_BoneIndex2;
        int m_BoneIndex3;

        public float weight0 { get { return m_Weight0; } set { m_Weight0 = value; } }
        public float weight1 { get { return m_Weight1; } set { m_Weight1 = value; } }
        public float weight2 { get { return m_Weight2; } set { m_Weight2 = value; } }
        public float weight3 { get { return m_Weight3; } set { m_Weight3 = value; } }
        public int boneIndex0 { get { return m_BoneIndex0; } set { m_BoneIndex0 = value; } }
        public int boneIndex1 { get { return m_BoneIndex1; } set { m_BoneIndex1 = value; } }
        public int boneIndex2 { get { return m_BoneIndex2; } set { m_BoneIndex2 = value; } }
        public int boneIndex3 { get { return m_BoneIndex3; } set { m_BoneIndex3 = value; } }

        /// <summary>
        /// Weights are compared exactly here, whereas Unity's == compares them as a Vector4, which
        /// tolerates tiny differences.
        /// </summary>
        public static bool operator ==(BoneWeight lhs, BoneWeight rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(BoneWeight lhs, BoneWeight rhs)
        {
            return !lhs.Equals(rhs);
        }

        public override bool Equals(object other)
        {
            return other is BoneWeight && Equals((BoneWeight)other);
        }

        public bool Equals(BoneWeight other)
        {
            return m_BoneIndex0 == other.m_BoneIndex0 && m_BoneIndex1 == other.m_BoneIndex1
                && m_BoneIndex2 == other.m_BoneIndex2 && m_BoneIndex3 == other.m_BoneIndex3
                && m_Weight0 == other.m_Weight0 && m_Weight1 == other.m_Weight1
                && m_Weight2 == other.m_Weight2 && m_Weight3 == other.m_Weight3;
        }

        public override int GetHashCode()
        {
            return m_BoneIndex0 ^ (m_BoneIndex1 << 8) ^ (m_BoneIndex2 << 16) ^ (m_BoneIndex3 << 24) ^ m_Weight0.GetHashCode();
        }
    }
}
