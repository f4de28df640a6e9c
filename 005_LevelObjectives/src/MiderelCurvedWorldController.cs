/*
 * Pushes fog and curved-world settings into global shader state. Start caches the bend-offset
 * property ID, then UpdateShaderValues sends the fog values once. Each LateUpdate resends the bend
 * offset only when it changed and keeps the simplified-shading keyword in step with
 * HighQualityShader. It also sets the fog gradient scale from the main camera's height.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class MiderelCurvedWorldController : CurvedWorld_GlobalController
{
    /// <summary>
    /// Casts the base controller's shared instance; it throws if that instance is not this
    /// subclass.
    /// </summary>
    public new static MiderelCurvedWorldController @get => (MiderelCurvedWorldController)CurvedWorld_GlobalController.@get;
    
    [SerializeField]
    public float _V_CW_Camera_Bend_Offset_GLOBAL2;
    
    [HideInInspector]
    public Color _Fog_2_Color_GLOBAL;

    [HideInInspector]
    public float _Fog_2_Density_GLOBAL;

    [HideInInspector]
    public float _Fog_2_Start_GLOBAL;

    [HideInInspector]
    public float _Fog_2_End_GLOBAL;

    [HideInInspector]
    public float _Cloud_Fog_Density_GLOBAL;

    [HideInInspector]
    public float _Cloud_Fog_Start_GLOBAL;

    [HideInInspector]
    public float _Cloud_Fog_End_GLOBAL;

    public Cubemap _FogCubemap;
    public float _FogAmplify = 2.11f;
    public bool DisableDoubleFogWhenNotRunning = true;
    public const bool SkyGradientEnabled = true;
    public Texture2D FogGradientTexture;
    [Range(-1, 1)]
    public float FogGradientOffset;
    public float FogGradientOffsetCameraYScale;
    [SerializeField]
    CameraController p_MainCamera;
    public float camMinHeight = 5;
    public float camMaxHeight = 20;
    public float fogGradientMin = 0.5f;
    public float fogGradientMax = 1;
    int ID__V_CW_Camera_Bend_Offset;
    public bool HighQualityShader;

    [SerializeField]
    float camHeightT;

    [SerializeField]
    float fogGradientScale;
    /// <summary>
    /// Last bend offset sent to shaders; LateUpdate compares against it so the global is set only
    /// when the value changes.
    /// </summary>
    float _V_CW_Camera_Bend_Offset;
    // Start is called before the first frame update
    void Start()
    {
        InitShaderProperties();
        UpdateShaderValues();
        // Set after UpdateShaderValues, so whatever the inspector held is replaced by true for
        // LateUpdate.
        HighQualityShader = true;
    }

    void InitShaderProperties()
    {
        ID__V_CW_Camera_Bend_Offset = Shader.PropertyToID("_V_CW_Camera_Bend_Offset");
    }

    public void UpdateShaderValues()
    {
        // When double fog is disabled outside play mode, the second fog and cloud fog get a start
        // and end of 1000000 instead of the stored values. In that branch the cubemap, amplify,
        // colour and bend offset are not pushed.
        if (DisableDoubleFogWhenNotRunning == false || Application.isPlaying)
        { 
            Shader.SetGlobalTexture("_FogCubemap", _FogCubemap);
            Shader.SetGlobalFloat("_FogAmplify", _FogAmplify);
            Shader.SetGlobalColor("_Fog_2_Color", _Fog_2_Color_GLOBAL);
            Shader.SetGlobalFloat("_Fog_2_Density", _Fog_2_Density_GLOBAL);
            Shader.SetGlobalFloat("_Fog_2_Start", _Fog_2_Start_GLOBAL);
            Shader.SetGlobalFloat("_Fog_2_End", _Fog_2_End_GLOBAL);
            Shader.SetGlobalFloat("_Cloud_Fog_Density", _Cloud_Fog_Density_GLOBAL);
            Shader.SetGlobalFloat("_Cloud_Fog_Start", _Cloud_Fog_Start_GLOBAL);
            Shader.SetGlobalFloat("_Cloud_Fog_End", _Cloud_Fog_End_GLOBAL);
            Shader.SetGlobalFloat(ID__V_CW_Camera_Bend_Offset, _V_CW_Camera_Bend_Offset_GLOBAL2);
        }
        else
        {
            Shader.SetGlobalFloat("_Fog_2_Density", 1);
            Shader.SetGlobalFloat("_Fog_2_Start", 1000000);
            Shader.SetGlobalFloat("_Fog_2_End", 1000000);
            Shader.SetGlobalFloat("_Cloud_Fog_Density", 1);
            Shader.SetGlobalFloat("_Cloud_Fog_Start", 1000000);
            Shader.SetGlobalFloat("_Cloud_Fog_End", 1000000);
        }
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        if (_V_CW_Camera_Bend_Offset_GLOBAL2 != _V_CW_Camera_Bend_Offset)
        {
            _V_CW_Camera_Bend_Offset = _V_CW_Camera_Bend_Offset_GLOBAL2;
            Shader.SetGlobalFloat(ID__V_CW_Camera_Bend_Offset, _V_CW_Camera_Bend_Offset);
        }
        // Acts only when the keyword state differs from HighQualityShader, enabling the keyword
        // when the flag is true and disabling it when false.
        if (HighQualityShader != Shader.IsKeywordEnabled("_V_CW_SIMPLIFIED_SHADING"))
        { 
            if (HighQualityShader)
            { 
                Shader.EnableKeyword("_V_CW_SIMPLIFIED_SHADING");
            }
            else
            {
                Shader.DisableKeyword("_V_CW_SIMPLIFIED_SHADING");
            }
         }

        Shader.SetGlobalTexture("_FogGradient", FogGradientTexture);
        // Camera height is mapped into the gradient range. With y 15, min 5 and max 20, camHeightT
        // is (15 - 5) / 20 = 0.5 and the scale is Lerp(0.5, 1, 0.5) = 0.75. camHeightT is clamped
        // to 0..1 before the lerp.
        camHeightT = (p_MainCamera.mainCamera.transform.position.y - camMinHeight) / camMaxHeight;
        fogGradientScale = Mathf.Lerp(fogGradientMin, fogGradientMax, Mathf.Clamp01(camHeightT));
        Shader.SetGlobalFloat("_FogGradientScale", fogGradientScale);
    }
}
