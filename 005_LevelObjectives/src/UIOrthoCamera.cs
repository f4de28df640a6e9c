using UnityEngine;

/// <summary>
/// Forces the camera to be orthographic. Also makes it easy to set the camera's size.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
public class UIOrthoCamera : MonoBehaviour
{
        #region Member Data
        private Camera m_Camera;
	private Transform m_Transform;
        #endregion

        // Private Methods
        #region Unity Hooks ------------------------------------------------------------------------
        void Start ()
	{
		m_Camera = GetComponent<Camera>();
		m_Transform = transform;
		m_Camera.orthographic = true;
	}

	// Update is called once per frame
	void Update () 
	{
		float ortho = 1;
		Rect rect = m_Camera.rect;
		float bottom = rect.yMin * Screen.height;
		float top = rect.yMax * Screen.height;
		// Half the pixel height of the viewport gives one world unit per pixel; e.g. a full-screen
		// 1080 px rect with scale 1 gives 540.
		ortho = (top - bottom) * 0.5f * m_Transform.lossyScale.y;
			
		// The size is written only when it differs, which avoids marking the camera dirty every
		// frame, including in edit mode.
		if (!Mathf.Approximately(m_Camera.orthographicSize, ortho))
		{
			m_Camera.orthographicSize = ortho;
		}
	}
        #endregion

}
