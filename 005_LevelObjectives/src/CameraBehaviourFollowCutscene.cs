/*
 * Cutscene mode that copies a target transform's world pose plus an offset. NewCameraPositon
 * either snaps to a new target or starts a timed blend toward it. InternalUpdate runs that blend
 * on unscaled time, so it keeps going while the game is paused, and adopts the new target once the
 * timer ends.
 */
using UnityEngine;

public class CameraBehaviourFollowCutscene : CameraBehaviour
{
	public Transform m_CameraTransform;

	public float m_CameraMovementSpeed = 1f;

	public AnimationCurve m_Tween;

	public Vector3 m_Offset = Vector3.zero;

	private Transform newCamera;

	private float cameraMoveTime;

	private float cameraMoveStep;

	private Vector3 newOffset = Vector3.zero;

	public override void InternalUpdate()
	{
		if (m_CameraTransform != null)
		{
			if (newCamera != null)
			{
				cameraMoveTime -= Time.unscaledDeltaTime;
				if (cameraMoveTime <= 0f)
				{
					m_CameraTransform = newCamera;
					m_Offset = newOffset;
					newCamera = null;
					rotation = m_CameraTransform.rotation;
					position = m_CameraTransform.position + m_Offset;
				}
				else
				{
					// t rises from 0 to 1: with transitionTime 2 the step is 0.5, so 0.5 s in, 1.5
					// remains and t is 0.25.
					float t = 1f - cameraMoveTime * cameraMoveStep;
					rotation = Quaternion.Slerp(m_CameraTransform.rotation, newCamera.rotation, m_Tween.Evaluate(t));
					// Vector3.Slerp treats both positions as vectors from the world origin, so the
					// path arcs around it.
					position = Vector3.Slerp(m_CameraTransform.position + m_Offset, newCamera.position + newOffset, m_Tween.Evaluate(t));
				}
				DoShake(true);
			}
			else
			{
				rotation = m_CameraTransform.rotation;
				position = m_CameraTransform.position + m_Offset;
				DoShake(false);
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
		newCamera = null;
		newOffset = Vector3.zero;
	}

	public void NewCameraPositon(Transform trans, Vector3 offset, float transitionTime)
	{
		if (!(trans != null))
		{
			return;
		}
		// Having no current target, or a near-zero time, snaps straight to the new target and
		// cancels any pending blend.
		if (m_CameraTransform == null || transitionTime <= 0.01f)
		{
			m_CameraTransform = trans;
			m_Offset = offset;
			newCamera = null;
			return;
		}
		cameraMoveTime = transitionTime;
		cameraMoveStep = 1f / transitionTime;
		newCamera = trans;
		newOffset = offset;
	}
}
