/*
 * Base for camera modes: a subclass computes the protected position and rotation in
 * InternalUpdate, may add shake through DoShake, and InterpolateUpdateResults then writes them to
 * m_Transform as its local pose. Reset must run first, since it is what sets m_Transform. BeginUse
 * and EndUse bracket a mode's active period and clear shake state. DoCurvedWorld adds this mode's
 * bend to a shared curved-world controller, scaled by a blend weight.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Serialization;
using VacuumShaders.CurvedWorld;

public class CameraBehaviour : MonoBehaviour
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private CameraController _controller;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Transform _m_Transform;

	[Range(1f, 179f)]
	public float fieldOfView = 60f;

	[Tooltip("Used if no specific TransitionData is provided on CameraController")]
	[FormerlySerializedAs("transitionTime")]
	public float m_DefaultTransitionTime = 1f;

	public Vector3 m_ShakeAmplify = Vector3.zero;

	public Vector3 m_TimeAmplify = Vector3.zero;

	public float m_ShakeFade = 1f;

	private Vector3 shakeTime = Vector3.zero;

	private Vector3 shake = Vector3.zero;

	[HeaderAttribute("~ Shake ~")]
	public AnimationCurve m_Shake;

	[HeaderAttribute("~ Curved World ~")]
	public AnimationCurve XAxisBendCurve;

	public float XAxisBendDuration;

	public float XAxisBendMax;

	public float XAxisBendMin;

	private float currentSecX;

	public AnimationCurve YAxisBendCurve;

	public float YAxisBendDuration;

	public float YAxisBendMax;

	public float YAxisBendMin;

	private float currentSecY;

	public CameraBehaviour returnBehaviour;

	private bool doShake;

	private bool loopShake;

	private float currentShakeAmount;

	protected Vector3 position;

	protected Quaternion rotation;

	protected bool inUse;

	public bool IsCameraShaking => currentShakeAmount > 0f;

	public bool LoopShake
	{
		get
		{
			return loopShake;
		}
		set
		{
			loopShake = value;
		}
	}

	public CameraController controller
	{
		get
		{
			return _controller;
		}
		set
		{
			_controller = value;
		}
	}

	public Transform m_Transform
	{
		get
		{
			return _m_Transform;
		}
		protected set
		{
			_m_Transform = value;
		}
	}

	public virtual void InternalUpdate()
	{
	}

	[ContextMenu("Add Shake")]
	public void PerformShake()
	{
		doShake = true;
		currentShakeAmount = m_ShakeFade;
	}

	public void PerformShake(float shakeFade)
	{
		doShake = true;
		currentShakeAmount = shakeFade;
	}

	/// <summary>
	/// With max true the shake is neither advanced nor faded, so the last computed offset is
	/// reapplied. Otherwise currentShakeAmount counts down in seconds and, below 1, scales the
	/// offset, so with m_ShakeFade 2 the shake stays full for one second and then fades linearly
	/// over the next. Looping adds m_ShakeFade back instead of stopping.
	/// </summary>
	protected void DoShake(bool max)
	{
		if (!doShake)
		{
			return;
		}
		if (!max)
		{
			currentShakeAmount -= Time.deltaTime;
			if (currentShakeAmount < 0f)
			{
				if (loopShake)
				{
					currentShakeAmount += m_ShakeFade;
				}
				else
				{
					currentShakeAmount = 0f;
					doShake = false;
				}
			}
			shakeTime += Time.deltaTime * m_TimeAmplify;
			// Multiplying by Time.timeScale makes the offset zero while the game is paused.
			shake.x = m_ShakeAmplify.x * m_Shake.Evaluate(shakeTime.x) * Time.timeScale;
			shake.y = m_ShakeAmplify.y * m_Shake.Evaluate(shakeTime.y) * Time.timeScale;
			shake.z = m_ShakeAmplify.z * m_Shake.Evaluate(shakeTime.z) * Time.timeScale;
		}
		if (currentShakeAmount < 1f)
		{
			// The offset is rotated into the camera's frame and added to position, so callers must
			// set position and rotation before calling.
			position += rotation * (shake * currentShakeAmount);
		}
		else
		{
			position += rotation * shake;
		}
	}

	public virtual void InterpolateUpdateResults()
	{
		m_Transform.localPosition = position;
		m_Transform.localRotation = rotation;
	}

	internal void DoCurvedWorld(CurvedWorld_GlobalController curvedWorld, float weight)
	{
		// Bend time only advances at full weight, so a mode being blended in or out holds its bend
		// phase.
		if (weight >= 1f)
		{
			currentSecX += Time.deltaTime;
			currentSecY += Time.deltaTime;
		}
		if (currentSecX > XAxisBendDuration)
		{
			currentSecX = 0f;
		}
		if (currentSecY > YAxisBendDuration)
		{
			currentSecY = 0f;
		}
		float xBendHalfRange = (XAxisBendMax - XAxisBendMin) / 2f;
		float yBendHalfRange = (YAxisBendMax - YAxisBendMin) / 2f;
		// The curve's -1..1 output maps onto min..max: with min -2 and max 4 the half range is 3,
		// so -1 gives -2 and 1 gives 4.
		float xBend = XAxisBendCurve.Evaluate(currentSecX / XAxisBendDuration) * xBendHalfRange + (xBendHalfRange + XAxisBendMin);
		float yBend = YAxisBendCurve.Evaluate(currentSecY / YAxisBendDuration) * yBendHalfRange + (yBendHalfRange + YAxisBendMin);
		// Adds rather than assigns, so several modes called in one frame sum their weighted bends.
		curvedWorld._V_CW_X_Bend_Size_GLOBAL += xBend * weight;
		curvedWorld._V_CW_Y_Bend_Size_GLOBAL += yBend * weight;
	}

	public virtual void Reset()
	{
		m_Transform = base.transform;
		rotation = Quaternion.identity;
	}

	public virtual void BeginUse()
	{
		doShake = false;
		loopShake = false;
		inUse = true;
		currentSecX = 0f;
		currentSecY = 0f;
	}

	public virtual void EndUse()
	{
		doShake = false;
		loopShake = false;
		inUse = false;
	}

	protected void ApplyReturnBehaviour()
	{
		if (returnBehaviour != null && controller != null)
		{
			controller.BeginUse(returnBehaviour, true);
		}
	}
}
