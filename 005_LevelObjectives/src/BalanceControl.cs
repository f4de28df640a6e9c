/*
 * Runs a tilt-balancing minigame. A value in [-1, 1] drifts with a tilt velocity that grows the
 * longer play goes on, and the device accelerometer's x axis pushes back against it. When the
 * value reaches either end, the object deactivates and the completion callback receives the side.
 * Show stores the callback, can reset the state, and switches the camera; Update advances the
 * drift once the grace period ends, shakes a target and passes the value to TrickController; Hide
 * restores the shake target and the camera. Subclasses draw the value by overriding
 * _RefreshDisplay, which both the Value setter and Update call.
 */
using UnityEngine;
using System;

[ExecuteInEditMode()]
public class BalanceControl : MonoBehaviour
{
	[Header("~ Value Control ~")]
	[Range(-1, 1)]
	[SerializeField]
	private float m_Value;
	[Range(0, 1)]
	[SerializeField]
	private float m_InputFilterThreshold;
	[SerializeField]
	private float m_InputEffectMagnifier;
	[SerializeField]
	private AnimationCurve m_InstabilityCurve;
	[SerializeField]
	private float m_InstabilityTimeScale;
	[SerializeField]
	private float m_MaxShakeStrength;
	[SerializeField]
	private Transform m_ShakeTarget;
	[SerializeField]
	private Vector2 m_RandomResetRange;
	[SerializeField]
	private bool m_PerfectBalanceInEditor;
	[SerializeField]
	private float m_GracePeriod;
	
	/// <summary>
	/// Set in Show, and called from every Update in which Value sits at -1 or 1, with -1 or 1 taken
	/// from Mathf.Sign.
	/// </summary>
	private System.Action<int> m_OnComplete;
	private float m_FilteredInput;
	/// <summary>
	/// Seconds spent drifting. It is divided by m_InstabilityTimeScale to give the 0-1 input for
	/// the instability and shake curves.
	/// </summary>
	private float m_TimeTilting;
	private float m_TiltVelocity;
	/// <summary>
	/// Counts down from m_GracePeriod after ResetBalance. While it is above zero, Update neither
	/// drifts nor reads input.
	/// </summary>
	private float m_GracePeriodCounter;
	
	private bool m_PerfectBalance;
	private Vector3 m_OriginalShakePosition;
	
	// Camera
	[Header("~ Camera Control ~")]
	[SerializeField]
	private float m_CameraRollMaxSafe = 15.0f;
	[SerializeField]
	private float m_CameraRollMaxBail = 45.0f;
	[SerializeField]
	private AnimationCurve m_CameraRollStrength;
	private CameraBehaviourFollow m_CameraFollow;
	
	// Moonbug testing:
	private float INPUT_STEP_SIZE = 0.1f;
	private int m_DecreaseInputEffectButton = -1;
	private int m_IncreaseInputEffectButton = -1;
	
	// Functions:
	public float Value
	{
		get
		{
			return m_Value;
		}
		set
		{
			// The clamp is what lets the end check in Update use <= and >=: the value can land
			// exactly on -1 or 1 but never past them.
			m_Value = Mathf.Clamp(value, -1, 1);
			
			_RefreshDisplay(m_Value);
		}
	}
	
	public bool Active
	{
		get
		{
			return gameObject.activeInHierarchy;
		}
	}
	
	private void Update()
	{
		if (m_GracePeriodCounter > 0.0f)
		{
			m_GracePeriodCounter -= Time.deltaTime;
		}
		else
		{
			if (m_TimeTilting < m_InstabilityTimeScale)
			{
				// Stops growing once it reaches the time scale, though the final step can
				// overshoot by one frame's deltaTime, which the Clamp01 below absorbs.
				m_TimeTilting += Time.deltaTime;
			}
			
			// The longer you offset the balance, the harder it is to balance
			m_TiltVelocity += m_TiltVelocity * m_InstabilityCurve.Evaluate(Mathf.Clamp01(m_TimeTilting / m_InstabilityTimeScale)) * Time.deltaTime;
			
			_ApplyTilt();
			
			Value += m_TiltVelocity * Time.deltaTime;
		}
		
		if (Value <= -1 || Value >= 1)
		{
			// Deactivating here stops further Updates, so the callback fires once per run unless
			// Show reactivates the object.
			gameObject.SetActive(false);
			
			if (m_OnComplete != null)
			{
				m_OnComplete((int)Mathf.Sign(Value));
			}
		}
		
		_RefreshDisplay(Value);
		
		// shake
		float strength = m_InstabilityCurve.Evaluate(Mathf.Clamp01(m_TimeTilting / m_InstabilityTimeScale)) * m_MaxShakeStrength;
		m_ShakeTarget.localPosition = m_OriginalShakePosition + Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.forward) * Vector3.right * strength * Time.timeScale;
		
		if (TrickController.Instance != null)
		{
			TrickController.Instance.SetBalance(Value);
		}
	}
	
	public void Show(bool reset, bool perfectBalanceInEditor, System.Action<int> oncomplete = null)
	{
		m_PerfectBalance = perfectBalanceInEditor;
		
		if (m_ShakeTarget != null)
		{
			// Records the resting position before anything moves the target, so Hide can put it
			// back.
			m_OriginalShakePosition = m_ShakeTarget.localPosition;
		}
		
		gameObject.SetActive(true);
		
		m_OnComplete = oncomplete;
		
		if (reset)
		{
			ResetBalance();
		}
		
		GameController.Instance.SetCameraBehaviour("camZoomBalance", true);
		
		// Must come after SetCameraBehaviour so that CurrentBehaviour is already the balance zoom
		// behaviour.
		m_CameraFollow = CameraController.Instance.CurrentBehaviour as CameraBehaviourFollow;
		if (m_CameraFollow == null)
		{
			Debug.LogError("The zoom behaviour used for balance isn't a follow behaviour", gameObject);
		}
	}
	
	public void Hide()
	{
		if (m_ShakeTarget != null && Active)
		{
			m_ShakeTarget.localPosition = m_OriginalShakePosition;
		}
		
		// Unity's object bool test. The end-zoom camera is switched on only if Show found a follow
		// behaviour.
		if (m_CameraFollow)
		{
			GameController.Instance.SetCameraBehaviour("camZoomBalanceEnd", true);
			
			m_CameraFollow = null;
		}
		
		TrickController.Instance.ResetBalance();
		
		gameObject.SetActive(false);
	}
	
	protected virtual void _RefreshDisplay(float value)
	{
	}
	
	public void SetupMoonbugControls()
	{
		// The returned ids are kept so _MoonbugRefreshInputEffect can relabel these same buttons.
		m_IncreaseInputEffectButton = MoonBug.AddFunction(-1, string.Format("Increase Magnifier ({0})", m_InputEffectMagnifier), _MoonbugIncreaseInputEffect);
		m_DecreaseInputEffectButton = MoonBug.AddFunction(-1, string.Format("Decrease Magnifier ({0})", m_InputEffectMagnifier), _MoonbugDecreaseInputEffect);
	}
	
	private void _ApplyTilt()
	{
		float input = Input.acceleration.x;
		// Dead-zone filter: a reading within the threshold of the last one is replaced by the last
		// one. Example: threshold 0.05 and previous 0.30; a reading of 0.33 stays 0.30, while 0.40
		// is taken as is.
		if (Mathf.Abs(m_FilteredInput - input) < m_InputFilterThreshold)
		{
			input = m_FilteredInput;
		}
		
		m_TiltVelocity += input * Time.deltaTime * m_InputEffectMagnifier;
		
		m_FilteredInput = input;
	}
	
	[ContextMenu("Reset balance")]
	public void ResetBalance()
	{
		Value = 0.0f;
		m_FilteredInput = 0.0f;
		
		m_TimeTilting = 0.0f;
		
		// The starting speed is drawn from the range, then its sign is flipped with even odds, so
		// the drift can start in either direction.
		m_TiltVelocity = UnityEngine.Random.Range(m_RandomResetRange.x, m_RandomResetRange.y);
		if (UnityEngine.Random.value > 0.5f)
		{
			m_TiltVelocity *= -1;
		}
		
		m_GracePeriodCounter = m_GracePeriod;
	}
	
	private void _MoonbugDecreaseInputEffect()
	{
		// The magnifier is floored at 1.0.
		m_InputEffectMagnifier = Mathf.Max(1.0f, m_InputEffectMagnifier - INPUT_STEP_SIZE);
		
		_MoonbugRefreshInputEffect();
	}
	
	private void _MoonbugIncreaseInputEffect()
	{
		m_InputEffectMagnifier += INPUT_STEP_SIZE;
		
		_MoonbugRefreshInputEffect();
	}
	
	private void _MoonbugRefreshInputEffect()
	{
		// Passing the existing ids updates the button labels to the new magnifier value.
		MoonBug.AddFunction(m_DecreaseInputEffectButton, string.Format("Decrease Magnifier ({0})", m_InputEffectMagnifier), _MoonbugDecreaseInputEffect);
		MoonBug.AddFunction(m_IncreaseInputEffectButton, string.Format("Increase Magnifier ({0})", m_InputEffectMagnifier), _MoonbugIncreaseInputEffect);
	}
}
