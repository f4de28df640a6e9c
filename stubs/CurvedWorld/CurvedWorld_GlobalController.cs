// Stand-in for VacuumShaders' CurvedWorld_GlobalController: holds the curved-world bend and fog values and pushes them to the shader globals each Update.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_GlobalController : MonoBehaviour
    {
        /// <summary>The controller that woke last.</summary>
        public static CurvedWorld_GlobalController get;

        public float _V_CW_X_Bend_Size_GLOBAL;
        public float _V_CW_Y_Bend_Size_GLOBAL;

        public bool enableFog;
        public Color _V_CW_Fog_Color_GLOBAL = Color.gray;
        public float _V_CW_Fog_Density_GLOBAL;
        public float _V_CW_Fog_Start_GLOBAL;
        public float _V_CW_Fog_End_GLOBAL;

        /// <summary>When set, the world is pushed flat (bend sizes 0) whatever the bend values hold.</summary>
        public bool bIsDisabled;

        int m_IDXBendSize;
        int m_IDYBendSize;
        int m_IDFogColor;
        int m_IDFogDensity;
        int m_IDFogStart;
        int m_IDFogEnd;

        void Awake()
        {
            get = this;
            m_IDXBendSize = Shader.PropertyToID("_V_CW_X_Bend_Size");
            m_IDYBendSize = Shader.PropertyToID("_V_CW_Y_Bend_Size");
            m_IDFogColor = Shader.PropertyToID("_V_CW_Fog_Color");
            m_IDFogDensity = Shader.PropertyToID("_V_CW_Fog_Density");
            m_IDFogStart = Shader.PropertyToID("_V_CW_Fog_Start");
            m_IDFogEnd = Shader.PropertyToID("_V_CW_Fog_End");
        }

        void OnEnable()
        {
            get = this;
        }

        /// <summary>Pushes the bend sizes (0 when disabled) and the fog (density 0 when fog is off).</summary>
        void Update()
        {
            Shader.SetGlobalFloat(m_IDXBendSize, bIsDisabled ? 0f : _V_CW_X_Bend_Size_GLOBAL);
            Shader.SetGlobalFloat(m_IDYBendSize, bIsDisabled ? 0f : _V_CW_Y_Bend_Size_GLOBAL);
            Shader.SetGlobalColor(m_IDFogColor, _V_CW_Fog_Color_GLOBAL);
            Shader.SetGlobalFloat(m_IDFogDensity, enableFog ? _V_CW_Fog_Density_GLOBAL : 0f);
            Shader.SetGlobalFloat(m_IDFogStart, _V_CW_Fog_Start_GLOBAL);
            Shader.SetGlobalFloat(m_IDFogEnd, _V_CW_Fog_End_GLOBAL);
        }
    }
}
