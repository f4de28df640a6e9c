/*
 * Builds an off-centre perspective projection for the cutscene camera and applies it every
 * LateUpdate. The frustum is shifted by a serialized 2D offset. Start caches the Camera and
 * computes the first matrix. Setting CameraCenterFlocalPosition recomputes it.
 */
using UnityEngine;

public class CutsceneManager : SingletonMonoBehaviour<CutsceneManager>
{
    public Transform m_CutsceneObjects;
    public GameObject m_CutsceneCameraGameObject;
    public GameObject m_SubCutsceneCameraGameObject;
    public GameObject m_CutsceneSequences;

    public bool IsPlaying
    {
        get { return false; }
    }

    [SerializeField]
    private Vector2 m_CenterFlocalPosition = Vector2.zero;

    public Camera CutsceneCamera
    {
        get { return m_CutsceneCamera; }
    }

    public Camera m_CutsceneCamera;

    public bool CutsceneCameraGameObject
    {
        get { return m_CutsceneCameraGameObject.activeInHierarchy; }
        set
        {
            m_CutsceneCameraGameObject.SetActive(value);
        }
    }

    public Camera SubCutsceneCamera
    {
        get { return m_SubCutsceneCamera; }
    }

    public Camera m_SubCutsceneCamera;

    public bool SubCutsceneCameraGameObject
    {
        set
        {
            m_SubCutsceneCameraGameObject.SetActive(value);
        }
    }

    public Vector2 CameraCenterFlocalPosition
    {
        get { return m_CenterFlocalPosition; }
        // Recomputing here means the next LateUpdate already applies the new offset.
        set { m_CenterFlocalPosition = value; CalcProjection(); }
    }

    public void Start()
    {
        // This must come before CalcProjection, which reads the clip planes, field of view and
        // aspect from this camera.
        m_CutsceneCamera = m_CutsceneCameraGameObject.GetComponent<Camera>();
        CalcProjection();

        StopCutscene();
    }

    // CamCal_====================================================
    private void LateUpdate()
    {
        // Assigning every frame overrides Unity's own projection, so the matrix built by
        // CalcProjection always wins.
        m_CutsceneCamera.projectionMatrix = m_projMatrix;
    }

    //=============================
    //
    // 再生する・しない
    //
    //=============================

    public void PlayCutscene(string name, bool fromStart)
    {

    }

    public void StopCutscene()
    {

    }

    // CamCal_====================================================
    void CalcProjection()
    {
        float distance, f;
        // Ｙ値の制限
        float top = m_CutsceneCamera.nearClipPlane * Mathf.Tan(m_CutsceneCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float bottom = -top;

        // Ｘ値の制限 アスペクト比に対応
        float left = bottom * m_CutsceneCamera.aspect;
        float right = top * m_CutsceneCamera.aspect;


        // Both offsets are subtracted from both edges, so the frustum slides without changing
        // size. Vertically, each unit is 1/800 of the frame height: y = 400 moves top from 0.173
        // to 0 and bottom to -0.346.
        distance = 0.000218f * m_CenterFlocalPosition.x;
        f = (top - bottom) / 800.0f * m_CenterFlocalPosition.y;
        MakePerspectiveProjection(left - distance, right - distance,
        bottom - f, top - f,
        m_CutsceneCamera.nearClipPlane, m_CutsceneCamera.farClipPlane);
    }

    // CamCal_====================================================
    void MakePerspectiveProjection(float left, float right, float bottom, float top, float near, float far)
    {
        m_projMatrix = Matrix4x4.identity;
        // This is the usual OpenGL-style frustum matrix. It divides by zero if right equals left,
        // top equals bottom or far equals near.
        m_projMatrix[0, 0] = 2.0f * near / (right - left);
        m_projMatrix[1, 1] = 2.0f * near / (top - bottom);
        // These two terms are nonzero only when the frustum is asymmetric, which is what produces
        // the off-centre shift.
        m_projMatrix[0, 2] = (right + left) / (right - left);
        m_projMatrix[1, 2] = (top + bottom) / (top - bottom);
        m_projMatrix[2, 2] = -(far + near) / (far - near);
        m_projMatrix[2, 3] = -(2.0f * far * near) / (far - near);
        // Row 3 makes clip w equal to -z, which gives the perspective divide.
        m_projMatrix[3, 2] = -1.0f;
        m_projMatrix[3, 3] = 0.0f;
    }

    // CamCal_====================================================
    private Matrix4x4 m_projMatrix;
}
