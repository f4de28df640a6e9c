// Stand-in for the engine's Material: a shader, named properties and keywords that read back what was set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] ShaderProperties m_Properties = new ShaderProperties();
        [SerializeField] List<string> m_Keywords = new List<string>();
        [SerializeField] int m_CustomRenderQueue = -1;

        Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyAll(source);
        }

        /// <summary>The engine once built a material from shader source; here the text names the shader.</summary>
        public Material(string contents)
        {
            m_Shader = Shader.Find(contents);
        }

        void CopyAll(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties.CopyFrom(source.m_Properties);
            m_Keywords = new List<string>(source.m_Keywords);
            m_CustomRenderQueue = source.m_CustomRenderQueue;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public int renderQueue
        {
            get
            {
                if (m_CustomRenderQueue >= 0)
                {
                    return m_CustomRenderQueue;
                }
                return m_Shader != null ? m_Shader.renderQueue : 2000;
            }
            set { m_CustomRenderQueue = value; }
        }

        public int passCount
        {
            // Fixed at one here; Unity returns the number of passes in the shader.
            get { return 1; }
        }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set { m_Keywords = new List<string>(value ?? new string[0]); }
        }

        public bool SetPass(int pass)
        {
            // Always true and sets no render state; Unity activates the pass and can return false.
            return true;
        }

        public bool HasProperty(string name)
        {
            // Unity asks the shader; here _Color and _MainTex always count, and other names only
            // once set.
            return name == "_Color" || name == "_MainTex" || m_Properties.Has(name) || m_Properties.Has(name + "_ST");
        }

        public bool HasProperty(int nameID)
        {
            return HasProperty(Shader.IDToName(nameID));
        }

        public void EnableKeyword(string keyword)
        {
            if (!m_Keywords.Contains(keyword))
            {
                m_Keywords.Add(keyword);
            }
        }

        public void DisableKeyword(string keyword)
        {
            m_Keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_Keywords.Contains(keyword);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Properties.CopyFrom(mat.m_Properties);
            m_Keywords = new List<string>(mat.m_Keywords);
        }

        public void SetFloat(string name, float value)
        {
            m_Properties.SetVector(name, new Vector4(value, 0f, 0f, 0f));
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Shader.IDToName(nameID), value);
        }

        public float GetFloat(string name)
        {
            Vector4 v;
            m_Properties.TryGetVector(name, out v);
            return v.x;
        }

        public float GetFloat(int nameID)
        {
            return GetFloat(Shader.IDToName(nameID));
        }

        public void SetInt(string name, int value)
        {
            SetFloat(name, value);
        }

        public void SetInt(int nameID, int value)
        {
            SetFloat(Shader.IDToName(nameID), value);
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public int GetInt(int nameID)
        {
            return (int)GetFloat(Shader.IDToName(nameID));
        }

        public void SetColor(string name, Color value)
        {
            m_Properties.SetVector(name, value);
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Shader.IDToName(nameID), value);
        }

        /// <summary>An unset _Color reads white, as the usual shaders default it; other unset colours read clear.</summary>
        public Color GetColor(string name)
        {
            Vector4 v;
            if (!m_Properties.TryGetVector(name, out v) && name == "_Color")
            {
                return Color.white;
            }
            return v;
        }

        public Color GetColor(int nameID)
        {
            return GetColor(Shader.IDToName(nameID));
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Properties.SetVector(name, value);
        }

        public void SetVector(int nameID, Vector4 value)
        {
            SetVector(Shader.IDToName(nameID), value);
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

        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_Properties.SetMatrix(name, value);
        }

        public void SetMatrix(int nameID, Matrix4x4 value)
        {
            SetMatrix(Shader.IDToName(nameID), value);
        }

        public Matrix4x4 GetMatrix(string name)
        {
            return m_Properties.GetMatrix(name);
        }

        public Matrix4x4 GetMatrix(int nameID)
        {
            return GetMatrix(Shader.IDToName(nameID));
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties.SetTexture(name, value);
        }

        public void SetTexture(int nameID, Texture value)
        {
            SetTexture(Shader.IDToName(nameID), value);
        }

        public Texture GetTexture(string name)
        {
            return m_Properties.GetTexture(name);
        }

        public Texture GetTexture(int nameID)
        {
            return GetTexture(Shader.IDToName(nameID));
        }

        // A texture's scale and offset live in the vector property "<name>_ST" (scale xy, offset zw), as in the engine.
        Vector4 GetST(string name)
        {
            Vector4 st;
            if (!m_Properties.TryGetVector(name + "_ST", out st))
            {
                st = new Vector4(1f, 1f, 0f, 0f);
            }
            return st;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            Vector4 st = GetST(name);
            m_Properties.SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
        }

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            SetTextureOffset(Shader.IDToName(nameID), value);
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st = GetST(name);
            return new Vector2(st.z, st.w);
        }

        public Vector2 GetTextureOffset(int nameID)
        {
            return GetTextureOffset(Shader.IDToName(nameID));
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            Vector4 st = GetST(name);
            m_Properties.SetVector(name + "_ST", new Vector4(value.x, value.y, st.z, st.w));
        }

        public void SetTextureScale(int nameID, Vector2 value)
        {
            SetTextureScale(Shader.IDToName(nameID), value);
        }

        public Vector2 GetTextureScale(string name)
        {
            Vector4 st = GetST(name);
            return new Vector2(st.x, st.y);
        }

        public Vector2 GetTextureScale(int nameID)
        {
            return GetTextureScale(Shader.IDToName(nameID));
        }
    }
}
