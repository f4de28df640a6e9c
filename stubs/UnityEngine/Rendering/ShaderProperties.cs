// Stand-in for the engine's shader property storage behind materials, property blocks and globals, in lists Instantiate can copy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    internal sealed class ShaderProperties
    {
        public List<string> m_Names = new List<string>();
        public List<Vector4> m_Vectors = new List<Vector4>();
        public List<Texture> m_Textures = new List<Texture>();
        public List<Matrix4x4> m_Matrices = new List<Matrix4x4>();

        public int Count
        {
            get { return m_Names.Count; }
        }

        public bool Has(string name)
        {
            return m_Names.IndexOf(name) >= 0;
        }

        int Slot(string name)
        {
            int i = m_Names.IndexOf(name);
            if (i < 0)
            {
                i = m_Names.Count;
                m_Names.Add(name);
                m_Vectors.Add(Vector4.zero);
                m_Textures.Add(null);
                m_Matrices.Add(Matrix4x4.identity);
            }
            return i;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[Slot(name)] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[Slot(name)] = value;
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_Matrices[Slot(name)] = value;
        }

        public bool TryGetVector(string name, out Vector4 value)
        {
            int i = m_Names.IndexOf(name);
            value = i >= 0 ? m_Vectors[i] : Vector4.zero;
            return i >= 0;
        }

        public Texture GetTexture(string name)
        {
            int i = m_Names.IndexOf(name);
            return i >= 0 ? m_Textures[i] : null;
        }

        public Matrix4x4 GetMatrix(string name)
        {
            int i = m_Names.IndexOf(name);
            return i >= 0 ? m_Matrices[i] : Matrix4x4.identity;
        }

        public void Clear()
        {
            m_Names.Clear();
            m_Vectors.Clear();
            m_Textures.Clear();
            m_Matrices.Clear();
        }

        public void CopyFrom(ShaderProperties other)
        {
            m_Names = new List<string>(other.m_Names);
            m_Vectors = new List<Vector4>(other.m_Vectors);
            m_Textures = new List<Texture>(other.m_Textures);
            m_Matrices = new List<Matrix4x4>(other.m_Matrices);
        }
    }
}
