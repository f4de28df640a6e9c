/*
 * Chase-camera mode that rebuilds its pose from the player on every update. Rotation combines
 * pitch, a yaw offset, optionally the player's lane orientation, and roll. Position sits height
 * above and distance back from the player along the turned forward direction, with the distance
 * scaled by controller.AspectScale, and shake is added last. runAngle is reused, first as Euler
 * angles and then as a position accumulator.
 */
using UnityEngine;

public class CameraBehaviourFollow : CameraBehaviour
{
	public enum eFollowPositionType
	{
		PlayerFloor,
		PlayerAnimRoot
	}

	[Range(-180f, 180f)]
	public float pitch;

	[Range(-180f, 180f)]
	public float roll;

	[Range(-180f, 180f)]
	public float m_YRoataionOffset;

	[Range(-10f, 10f)]
	public float m_FocusOffset;

	public bool m_StaticHeight;

	public AnimationCurve m_LaneRotationCurve;

	public float m_LaneRotation;

	public AnimationCurve m_LaneDistanceCurve;

	[Tooltip("If the player rotates, should the camera follow that rotation.")]
	public bool m_InheritPlayerRotation;

	public eFollowPositionType m_FollowPositionType;

	[HeaderAttribute("Follow Settings")]
	public float height = 1f;

	public float distance = 3f;

	private Vector3 runAngle = Vector3.zero;

	private Vector3 followTarget = Vector3.zero;

	private Vector3 playerRotation = Vector3.zero;

	public override void InternalUpdate()
	{
		base.InternalUpdate();
		if (m_InheritPlayerRotation)
		{
			playerRotation = PlayerController.Instance.InterpolatedLaneOrientation.eulerAngles;
		}
		else
		{
			playerRotation = Vector3.zero;
		}
		// Unit forward direction turned by the player's pitch and yaw plus the yaw offset; the
		// camera is placed back along it.
		followTarget = Quaternion.Euler(playerRotation.x, playerRotation.y + m_YRoataionOffset, 0f) * Vector3.forward;
		float num = 0f;
		if (num < 0f)
		{
			runAngle.y = playerRotation.y + m_YRoataionOffset + (0f - m_LaneRotationCurve.Evaluate(Mathf.Abs(num))) * m_LaneRotation;
		}
		else
		{
			runAngle.y = playerRotation.y + m_YRoataionOffset + m_LaneRotationCurve.Evaluate(num) * m_LaneRotation;
		}
		runAngle.x = (0f - playerRotation.x) + pitch;
		runAngle.z = 0f;
		rotation = Quaternion.Euler(runAngle) * Quaternion.Euler(0f, 0f, roll);
		// From here runAngle holds a position: x lateral, y height, z depth.
		runAngle = Vector3.zero;
		runAngle.y = height;
		if (!m_StaticHeight)
		{
			// Without a rig root the offset stays at (0, height, 0), measured from the world
			// origin.
			if (PlayerController.Instance.m_MiderelRigTransformRoot != null)
			{
				if (m_FollowPositionType == eFollowPositionType.PlayerAnimRoot)
				{
					runAngle += new Vector3(0f, PlayerController.Instance.m_MiderelRigTransformRoot.position.y, PlayerController.Instance.m_MiderelRigTransformRoot.position.z);
				}
				else
				{
					runAngle += new Vector3(0f, PlayerController.Instance.FloorPosition.y, PlayerController.Instance.m_MiderelRigTransformRoot.position.z);
				}
			}
			if (num < 0f)
			{
				runAngle.x = 0f - m_LaneDistanceCurve.Evaluate(Mathf.Abs(num));
			}
			else
			{
				runAngle.x = m_LaneDistanceCurve.Evaluate(num);
			}
			// For example, with no inherited rotation, zero yaw offset, distance 3 and AspectScale
			// 1, followTarget is (0, 0, 1) and the camera lands 3 units back along z.
			position = runAngle - followTarget * (distance * controller.AspectScale);
			position += Quaternion.Euler(0f, playerRotation.y, 0f) * (Vector3.forward * m_FocusOffset);
		}
		else
		{
			// Static height follows the lane position's y and z instead of the rig root, with no
			// lateral lane offset.
			position = new Vector3(0f, PlayerController.Instance.InterpolatedLanePosition.y, PlayerController.Instance.InterpolatedLanePosition.z) + runAngle - followTarget * (distance * controller.AspectScale);
		}
		DoShake(false);
	}

	public override void Reset()
	{
		base.Reset();
		if (controller != null && (bool)controller.focusTransform)
		{
			// Before the first update, rotation starts from the focus transform with pitch and
			// roll applied.
			rotation = controller.focusTransform.localRotation * Quaternion.Euler(pitch, 0f, 0f) * Quaternion.Euler(0f, 0f, roll);
			position = Vector3.zero;
		}
	}

	public override void BeginUse()
	{
		base.BeginUse();
	}
}
