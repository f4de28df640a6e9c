/*
 * After other updates each frame, keeps the background plane's local z at m_PlaneDistance of the
 * camera's far clip distance, so with far 1000 and 0.99 it sits at 990, just inside the clip
 * range.
 */
using UnityEngine;

public class CameraBackgroundController : MonoBehaviour
{
	[SerializeField]
	private Transform m_BackgroundPlane;

	[SerializeField]
	private float m_PlaneDistance = 0.99f;

	private Camera m_Camera;

	private void Start()
	{
		m_Camera = GetComponent<Camera>();
	}

	private void LateUpdate()
	{
		m_BackgroundPlane.localPosition = new Vector3(m_BackgroundPlane.localPosition.x, m_BackgroundPlane.localPosition.y, m_Camera.farClipPlane * m_PlaneDistance);
	}
}
