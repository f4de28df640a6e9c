/*
 * Before every camera renders, sets the global shader matrix _InverseViewMatrix to that camera's
 * camera-to-world matrix; setup runs automatically on load.
 */
using UnityEngine;

public static class InverseViewMatrix
{
    static int _ShaderID;
    [RuntimeInitializeOnLoadMethod]
    static void SetupStatic()
    {
        _ShaderID = Shader.PropertyToID("_InverseViewMatrix");
        // Removing first keeps a repeated setup from subscribing twice.
        Camera.onPreRender -= AssignInverseViewMatrixForCam;
        Camera.onPreRender += AssignInverseViewMatrixForCam;
    }
    static void AssignInverseViewMatrixForCam(Camera cam)
    {
        Shader.SetGlobalMatrix(_ShaderID, cam.cameraToWorldMatrix);
    }
}
