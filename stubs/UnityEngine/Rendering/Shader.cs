// Stand-in for the engine's Shader: a name, stable property ids, global values and keywords; nothing is compiled.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_IDs = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        static readonly ShaderProperties s_Globals = new ShaderProperties();
        static readonly HashSet<string> s_Keywords = new HashSet<string>();
        static int s_GlobalMaximumLOD = int.MaxValue;

        [SerializeField] int m_MaximumLOD = int.MaxValue;
        [SerializeField] int m_RenderQueue = 2000;

        static Shader()
        {
            Engine.OnReset += Reset;
        }

        Shader()
        {
        }

        static void Reset()
        {
            s_Found.Clear();
            s_Globals.Clear();
            s_Keywords.Clear();
            s_GlobalMaximumLOD = int.MaxValue;
        }

        public bool isSupported
        {
            // This is always true here; Unity gives false when the shader cannot run on the
            // current hardware.
            get { return true; }
        }

        public int maximumLOD
        {
            get { return m_MaximumLOD; }
            set { m_MaximumLOD = value; }
        }

        public static int globalMaximumLOD
        {
            get { return s_GlobalMaximumLOD; }
            set { s_GlobalMaximumLOD = value; }
        }

        public int renderQueue
        {
            // This is always 2000 here; Unity reads the queue from the shader's own tags.
            get { return m_RenderQueue; }
        }

        /// <summary>Returns the shader of that name, the same object each time.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            // An unknown name makes a new shader here, where Unity's Find returns null.
            Shader shader;
            if (!s_Found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Found[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_IDs.TryGetValue(name, out id))
            {
                s_Names.Add(name);
                id = s_Names.Count;
                s_IDs[name] = id;
            }
            return id;
        }

        internal static string IDToName(int id)
        {
            return id > 0 && id <= s_Names.Count ? s_Names[id - 1] : "#" + id;
        }

        public static void WarmupAllShaders()
        {
        }

        public static void EnableKeyword(string keyword)
        {
            s_Keywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_Keywords.Remove(keyword);
        }

        public static bool IsKeywordEnabled(string keyword)
        {
            return s_Keywords.Contains(keyword);
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_Globals.SetVector(name, new Vector4(value, 0f, 0f, 0f));
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            SetGlobalFloat(IDToName(nameID), value);
        }

        public static void SetGlobalInt(string name, int value)
        {
            SetGlobalFloat(name, value);
        }

        public static void SetGlobalInt(int nameID, int value)
        {
            SetGlobalFloat(IDToName(nameID), value);
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_Globals.SetVector(name, value);
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            s_Globals.SetVector(IDToName(nameID), value);
        }

        public static void SetGlobalColor(string name, Color value)
        {
            s_Globals.SetVector(name, value);
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            s_Globals.SetVector(IDToName(nameID), value);
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_Globals.SetTexture(name, value);
        }

        public static void SetGlobalTexture(int nameID, Texture value)
        {
            s_Globals.SetTexture(IDToName(nameID), value);
        }

        public static void SetGlobalMatrix(string name, Matrix4x4 value)
        {
            s_Globals.SetMatrix(name, value);
        }

        public static void SetGlobalMatrix(int nameID, Matrix4x4 value)
        {
            s_Globals.SetMatrix(IDToName(nameID), value);
        }

        public static float GetGlobalFloat(string name)
        {
            Vector4 v;
            s_Globals.TryGetVector(name, out v);
            return v.x;
        }

        public static float GetGlobalFloat(int nameID)
        {
            return GetGlobalFloat(IDToName(nameID));
        }

        public static int GetGlobalInt(string name)
        {
            return (int)GetGlobalFloat(name);
        }

        public static int GetGlobalInt(int nameID)
        {
            return (int)GetGlobalFloat(IDToName(nameID));
        }

        public static Vector4 GetGlobalVector(string name)
        {
            Vector4 v;
            s_Globals.TryGetVector(name, out v);
            return v;
        }

        public static Vector4 GetGlobalVector(int nameID)
        {
            return GetGlobalVector(IDToName(nameID));
        }

        public static Color GetGlobalColor(string name)
        {
            return GetGlobalVector(name);
        }

        public static Color GetGlobalColor(int nameID)
        {
            return GetGlobalVector(IDToName(nameID));
        }

        public static Texture GetGlobalTexture(string name)
        {
            return s_Globals.GetTexture(name);
        }

        public static Texture GetGlobalTexture(int nameID)
        {
            return s_Globals.GetTexture(IDToName(nameID));
        }

        public static Matrix4x4 GetGlobalMatrix(string name)
        {
            return s_Globals.GetMatrix(name);
        }

        public static Matrix4x4 GetGlobalMatrix(int nameID)
        {
            return s_Globals.GetMatrix(IDToName(nameID));
        }
    }
}
