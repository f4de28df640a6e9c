/*
 * Fits this camera's viewport and orthographic size to a screen rectangle given by two world-space
 * markers, as seen through a source camera. Each LateUpdate, including in the editor, projects
 * both markers to screen pixels and divides by the screen size to get a 0–1 rect. Start caches the
 * camera and uses the main camera when no source is set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    /// <summary>
    /// Orthographic size when the rectangle covers the full screen height.
    /// </summary>
    public float fullSize = 1f;
    private Camera mCam;

    private void LateUpdate()
    {
        if ((this.topLeft != null) && (this.bottomRight != null))
        {
            // An inactive top-left marker hides this camera.
            if (this.topLeft.gameObject.activeInHierarchy)
            {
                Vector3 topLeftScreen = this.sourceCamera.WorldToScreenPoint(this.topLeft.position);
                Vector3 bottomRightScreen = this.sourceCamera.WorldToScreenPoint(this.bottomRight.position);
                // Scales the size by the share of screen height covered. Example: height 1000,
                // markers at y 800 and 300 with fullSize 1 give size 0.5 and a rect from y 0.3
                // with height 0.5.
                float orthographicSize = this.fullSize * ((topLeftScreen.y - bottomRightScreen.y) / ((float) Screen.height));
                Rect rect = new Rect(topLeftScreen.x / ((float) Screen.width), bottomRightScreen.y / ((float) Screen.height), (bottomRightScreen.x - topLeftScreen.x) / ((float) Screen.width), (topLeftScreen.y - bottomRightScreen.y) / ((float) Screen.height));
                // Only writes changed values.
                if (rect != this.mCam.rect)
                {
                    this.mCam.rect = rect;
                }
                if (this.mCam.orthographicSize != orthographicSize)
                {
                    this.mCam.orthographicSize = orthographicSize;
                }
                this.mCam.enabled = true;
            }
            else
            {
                this.mCam.enabled = false;
            }
        }
    }

    private void Start()
    {
        this.mCam = base.GetComponent<Camera>();
        if (this.sourceCamera == null)
        {
            this.sourceCamera = Camera.main;
        }
    }
}
