// Stand-in for the engine's MaterialPropertyBlock: per-renderer property overrides that read back what was set.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties m_Properties = new ShaderProperties();

        public bool isEmpty
        {
            get { return m_Properties.Count == 0; }
        }

        public void Clear()
        {
            m_Properties.Clear();
        }

        public void SetFloat(string name, float value)
        {
            m_Properties.SetVector(name, new Vector4(value, 0f, 0f, 0f));
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.IDToName(nameID), value);
        }

        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        public void SetInt(int nameID, int value)
        {
            SetFloat(Shader.IDToName(nameID), value);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Properties.SetVector(name, value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            SetVector(Shader.IDToName(nameID), value);
        }

        public void SetColor(string name, Color value)
        {
            m_Properties.SetVector(name, value);
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Shader.IDToName(nameID), value);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties.SetTexture(name, value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            SetTexture(Shader.IDToName(nameID), value);
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_Properties.SetMatrix(name, value);
        }

        public void SetMatrix(int nameID, Matrix4x4 value)
        {
            SetMatrix(Shader.IDToName(nameID), value);
        }

        public float GetFloat(string name)
        {
            return GetVector(name).x;
        }

        public float GetFloat(int nameID)
        {
            return GetFloat(Shader.IDToName(nameID));
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public int GetInt(int nameID)
        {
            return (int)GetFloat(Shader.IDToName(nameID));
        }

        public Vector4 GetVector(string name)
        {
            Vector4 v;
            m_Properties.TryGetVector(name, out v);
            return v;
        }

        public Vector4 GetVector(int nameID)
        {
            return GetVector(Shader.IDToName(nameID));
        }

        public Color GetColor(string name)
        {
            return GetVector(name);
        }

        public Color GetColor(int nameID)
        {
            return GetVector(Shader.IDToName(nameID));
        }

        public Texture GetTexture(string name)
        {
            return m_Properties.GetTexture(name);
        }

        public Texture GetTexture(int nameID)
        {
            return GetTexture(Shader.IDToName(nameID));
        }

        public Matrix4x4 GetMatrix(string name)
        {
            return m_Properties.GetMatrix(name);
        }

        public Matrix4x4 GetMatrix(int nameID)
        {
            return GetMatrix(Shader.IDToName(nameID));
        }
    }
}
