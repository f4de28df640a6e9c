/*
 * Widens this camera's field of view just before culling, so objects just outside the frame edges
 * are kept, then restores it before rendering so the image is drawn with the unpadded view.
 */
using UnityEngine;
using BrivaRo.DesignPatterns.ServiceLocators;

sealed class CameraCullController : SingletonMonoBehaviour<CameraCullController>
{
    
    private Camera m_Camera;

    [SerializeField]
    private float m_CullPaddingFOV;

    [SerializeField]
    private bool m_EnableOverdraw;

    private float m_OriginalFOV;

    public override void Awake()
    {
        base.Awake();
        m_Camera = GetComponent<Camera>();
    }

    private void OnEnable()
    {
        // These static events fire for every camera, so each handler checks for its own camera;
        // unsubscribing in OnDisable stops them from running while the component is disabled.
        Camera.onPreCull += OnPreCull;
        Camera.onPreRender += OnPreRender;
    }

    private void OnDisable()
    {
        Camera.onPreCull -= OnPreCull;
        Camera.onPreRender -= OnPreRender;
    }

    private void OnPreCull(Camera cam)
    {
        if (m_EnableOverdraw && cam == m_Camera)
        {
            // The value is saved so OnPreRender can put it back exactly; for example, 60 with a
            // padding of 10 culls at 70 and renders at 60.
            m_OriginalFOV = m_Camera.fieldOfView;
            m_Camera.fieldOfView += m_CullPaddingFOV;
        }
    }

    private void OnPreRender(Camera cam)
    {
        if (m_EnableOverdraw && cam == m_Camera)
        {
            m_Camera.fieldOfView = m_OriginalFOV;
            // The matrices are reset so they are computed again from the restored field of view.
            m_Camera.ResetWorldToCameraMatrix();
            m_Camera.ResetProjectionMatrix();
        }
    }
}
