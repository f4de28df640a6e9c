/*
 * Places the camera at the player's interpolated lane position, raised by m_Height and moved
 * m_Distance along a turned direction, then aims it at the player's transform. It never calls
 * DoShake, so shakes have no effect in this mode.
 */
using UnityEngine;

public class CameraBehaviourFollowTrack : CameraBehaviour
{
	[Range(-180f, 180f)]
	public float m_YRoataionOffset;

	[Tooltip("If the player rotates, should the camera follow that rotation.")]
	public bool m_InheritPlayerRotation;

	public float m_Height = 1f;

	public float m_Distance = 3f;

	private Vector3 followTarget = Vector3.zero;

	private Vector3 target = Vector3.zero;

	private Vector3 playerRotation = Vector3.zero;

	public override void InternalUpdate()
	{
		if (m_InheritPlayerRotation)
		{
			playerRotation = PlayerController.Instance.InterpolatedLaneOrientation.eulerAngles;
		}
		else
		{
			playerRotation = Vector3.zero;
		}
		// target points backward, so subtracting it moves forward: with yaw offset 180 it becomes
		// forward and the camera sits m_Distance behind the player.
		target = Quaternion.Euler(playerRotation.x, playerRotation.y + m_YRoataionOffset, 0f) * -Vector3.forward;
		position = PlayerController.Instance.InterpolatedLanePosition;
		followTarget = Vector3.zero;
		followTarget.y = m_Height;
		position += followTarget - target * m_Distance;
		// The position is written to the transform so LookAt can produce the rotation, which is
		// then copied back for InterpolateUpdateResults; m_Transform must already be set by Reset.
		m_Transform.position = position;
		m_Transform.LookAt(PlayerController.Instance.m_MiderelTransform);
		rotation = m_Transform.rotation;
	}

	public override void Reset()
	{
		base.Reset();
		if (controller != null && (bool)controller.focusTransform)
		{
			rotation = Quaternion.identity;
			position = Vector3.zero;
		}
	}

	public override void BeginUse()
	{
		base.BeginUse();
	}
}
