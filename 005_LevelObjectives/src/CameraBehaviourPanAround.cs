/*
 * Orbits the controller's focus transform while in use. angle grows by m_Speed degrees per second,
 * and the camera sits on a circle of radius m_Distance in the focus's right-forward plane, raised
 * by m_Height. It looks at the focus point raised by m_CarHeight.
 */
using UnityEngine;

public class CameraBehaviourPanAround : CameraBehaviour
{
	public float m_Speed = 1f;

	public float m_Height = 1f;

	public float m_Distance = 3f;

	public float m_CarHeight = 1f;

	public float m_StartAngle;

	private Vector3 lookTarget = Vector3.zero;

	private Vector3 followTarget = Vector3.zero;

	private Vector3 planteTarget = Vector3.zero;

	protected float angle;

	private float radian;

	public override void InternalUpdate()
	{
		if (inUse && controller != null && controller.focusTransform != null)
		{
			angle += Time.deltaTime * m_Speed;
			radian = angle * Mathf.PI / 180f;
			followTarget.y = m_Height;
			lookTarget.y = m_CarHeight;
			// An angle of 0 puts the camera along the focus's right axis, and 90 puts it along the
			// forward axis.
			planteTarget = controller.focusTransform.transform.right * Mathf.Cos(radian) + controller.focusTransform.transform.forward * Mathf.Sin(radian);
			position = controller.focusTransform.localPosition + planteTarget * m_Distance + followTarget;
			rotation = Quaternion.LookRotation(controller.focusTransform.localPosition - position + lookTarget);
		}
	}

	public override void Reset()
	{
		base.Reset();
		angle = m_StartAngle;
		followTarget.y = m_Height;
		lookTarget.y = m_CarHeight;
	}

	public override void BeginUse()
	{
		base.BeginUse();
		angle = m_StartAngle;
		followTarget.y = m_Height;
		lookTarget.y = m_CarHeight;
	}
}
