/*
 * Renders a camera into a temporary render texture and reads the result into a Texture2D. The
 * public methods prepare the capture first, by toggling blur, setting a temporary aspect and solid
 * clear, or forcing UI tween updates. They then call ExecuteCapture, which afterwards restores the
 * camera object's active state, the active render texture and the camera's target.
 */
using UnityEngine;

public class ScreenCapture : SingletonMonoBehaviour<ScreenCapture>
{
    public Texture2D CaptureScreenshot(Camera a_camera, int a_width, Texture2D a_texture, bool a_blurred)
    {
        m_BlurEffect.enabled = a_blurred;
        a_texture = ExecuteCapture(a_camera, a_texture, a_width, a_width);
        // Blur is switched off again so it only applies to this capture.
        m_BlurEffect.enabled = false;
        return a_texture;
    }

    public Texture2D CaptureScreenshot(Camera a_camera, int a_width, float a_aspect)
    {
        m_BlurEffect.enabled = false;

        float originalAspect = a_camera.aspect;
        CameraClearFlags originalClear = a_camera.clearFlags;
        a_camera.aspect = a_aspect;
        a_camera.ResetProjectionMatrix();
        a_camera.clearFlags = CameraClearFlags.SolidColor;

        // Height follows the aspect: width 1024 at aspect 16/9 gives 576.
        Texture2D capture = ExecuteCapture(a_camera, null, a_width, Mathf.RoundToInt(a_width / a_aspect));

        a_camera.aspect = originalAspect;
        a_camera.clearFlags = originalClear;
        // Resetting again makes the projection follow the restored aspect.
        a_camera.ResetProjectionMatrix();

        return capture;
    }

    public Texture2D CaptureScreenshotUI(Camera ui_camera, UIPanel ui, int a_width, Texture2D a_texture)
    {
        ui.gameObject.SetActive(true); // Set inactive / active to force recalculation of the parent UIPanel.
        ui.BroadcastMessage("Update"); // ForceUpdate callback to UITweener of tweened in assets
        ui.BroadcastMessage("OnAnimate"); // ForceUpdate callback to UITweener of tweened in assets
        ui.BroadcastMessage("LateUpdate");// ForceUpdate callback to UITweener of tweened in assets
        a_texture = ExecuteCapture(ui_camera, a_texture, a_width, a_width);
        // The UI panel is left inactive after the capture, whatever its state was before.
        ui.gameObject.SetActive(false);
        return a_texture;
    }

    private Texture2D ExecuteCapture(Camera a_camera, Texture2D a_target, int a_width, int a_height)
    {
        GameObject camObj = a_camera.gameObject;
        bool activeState = camObj.activeSelf;
        camObj.SetActive(true);

        if (a_target == null)
            a_target = new Texture2D(a_width, a_height, TextureFormat.ARGB32, false);
        else
        {
            // A reused texture's own size overrides the requested one, so ReadPixels matches it.
            a_width = a_target.width;
            a_height = a_target.height;
        }

        RenderTexture rt = RenderTexture.GetTemporary(a_width, a_height);
        rt.DiscardContents(true, true);

        RenderTexture prevActive = RenderTexture.active;

        a_camera.targetTexture = rt;
        RenderTexture.active = rt;
        a_camera.Render();

        // ReadPixels copies from RenderTexture.active, which is why rt was made active above.
        a_target.ReadPixels(new Rect(0f, 0f, a_width, a_height), 0, 0, false);
        a_target.Apply();
        a_target.name = "Capture";

        RenderTexture.active = prevActive;
        a_camera.targetTexture = null;
        RenderTexture.ReleaseTemporary(rt);

        camObj.SetActive(activeState);

        return a_target;
    }

    public UnityStandardAssets.ImageEffects.BlurOptimized m_BlurEffect;
}
