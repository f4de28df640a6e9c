/*
 * Mode whose pose is set from outside through public properties that forward to the base's
 * protected position and rotation; its update only applies shake.
 */
using UnityEngine;

public class CameraBehaviourLevelIntro : CameraBehaviour
{
	public Vector3 position
	{
		get
		{
			return base.position;
		}
		set
		{
			base.position = value;
		}
	}

	public Quaternion rotation
	{
		get
		{
			return base.rotation;
		}
		set
		{
			base.rotation = value;
		}
	}

	public override void InterpolateUpdateResults()
	{
		base.InterpolateUpdateResults();
	}

	public override void InternalUpdate()
	{
		base.InternalUpdate();
		DoShake(false);
	}
}
