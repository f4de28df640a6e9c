/*
 * Drives FinalIK full-body IK so the board and the skater's feet follow the slope underneath. When
 * CharacterManager reports a new character, the IK component and the board, hips and foot-blend
 * transforms are found by name, and the manager marks itself ready. UpdateIK is not a Unity
 * message, so it runs only when another component calls it. Each call decides from ground contact,
 * floorcast, ragdoll state and board angle whether IK should be on, then ramps the solver's
 * position weight through an In/Stable/Out state machine. LateUpdate offsets the hips from the
 * slope angle, averaged over the last five samples and scaled by the current IK weight.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class PlayerIKManager : SingletonMonoBehaviour<PlayerIKManager>
{
    /// <summary>
    /// In and Out ramp the weight toward 1 or 0 over m_ikBlendDuration. Stable means no ramp is
    /// running, whether IK sits at full weight or is off.
    /// </summary>
    private enum EIkBlendState
    {
        In,
        Stable,
        Out
    }

    //Transform names
    [SerializeField] private string m_BoardTF;
    [SerializeField] private string m_HipsTF;
    [SerializeField] private string m_IK_Blend_LeftFoot;
    [SerializeField] private string m_IK_Blend_RightFoot;

    [SerializeField] private Vector3 m_OffsetMultipliers = new Vector3(0, 0.005f, 0.01f);
    /// <summary>
    /// An absolute board angle above this value starts a blend in. At or below it, IK eases out.
    /// </summary>
    [SerializeField] private float m_AngleThreshold = 5f;
    [SerializeField] private float m_ikBlendDuration = 0.5f;

    /// <summary>
    /// LateUpdate uses these as hip offset multipliers while jump is held. Uphill sets only y;
    /// downhill sets y and takes z from CrouchDownhillForwardOffset.
    /// </summary>
    [Header("~ Crouch IK Weighting ~")]
    [SerializeField] public float CrouchHeightUphillScalar = 1f; //Higher value, higher character body crouch.
    [SerializeField] public float CrouchHeightDownhillScalar = 1f;
    [SerializeField] public float CrouchDownhillForwardOffset;

    /// <summary>
    /// When false, UpdateBoardIK returns before any on/off decision. UpdateIK still advances
    /// whatever blend is running.
    /// </summary>
    public bool updateBoardRotation = true;

    // Private Variables
    private FullBodyBipedIK m_FbbIK;
    private BoneRotation m_BoardBoneRot;
    private BoneRotation m_HipsBoneRot;
    private Transform m_FeetBlendIkLeft;
    private Transform m_FeetBlendIkRight;
    /// <summary>
    /// Seconds since the current blend began. m_ikBlendStart holds the weight the blend started
    /// from, so a reversal mid-blend continues from the present weight.
    /// </summary>
    private float m_ikBlendCurrent = 0f;
    private float m_ikBlendStart = 0f;
    private EIkBlendState m_ikBlendState;
    private bool m_CharacterReady;

	//Blend of IK
	private Vector3 m_ikLBlendOffset = Vector3.zero;
	private Vector3 m_ikRBlendOffset = Vector3.zero;
	//Leave this hard coded for now..
	private Vector3[] m_OffsetSamples = new Vector3[5];

    // Main Methods
    void Start()
	{
		// IK work waits for the first CharacterCreated event, because UpdateIK does nothing until
		// m_CharacterReady is set.
		SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += this.OnNewCharacterInstance;
	}

	private void OnNewCharacterInstance(string aId, Transform aModelInstance)
	{
		// Each lookup runs only while its reference is missing; Unity's bool conversion treats
		// destroyed objects as missing. A later character therefore re-finds only what was lost. A
		// name that GameObject.Find doesn't match leaves its field null, yet m_CharacterReady is
		// still set.
		if ( false == m_FbbIK )
		{
			m_FbbIK = base.GetComponentInChildren<FullBodyBipedIK>();
		}
		if ( false == m_BoardBoneRot )
		{
			if ( GameObject.Find( m_BoardTF ) )
			{
				m_BoardBoneRot = GameObject.Find( m_BoardTF ).GetComponent<BoneRotation>();
			}
		}
		if ( false == m_HipsBoneRot )
		{
			if ( GameObject.Find( m_HipsTF ) )
			{
				m_HipsBoneRot = GameObject.Find( m_HipsTF ).GetComponent<BoneRotation>();
			}
		}
		if ( false == m_FeetBlendIkLeft )
		{
			if ( GameObject.Find( m_IK_Blend_LeftFoot ) )
			{
				m_FeetBlendIkLeft = GameObject.Find( m_IK_Blend_LeftFoot ).transform;
			}
		}
		if ( false == m_FeetBlendIkRight )
		{
			if ( GameObject.Find( m_IK_Blend_RightFoot ) )
			{
				m_FeetBlendIkRight = GameObject.Find( m_IK_Blend_RightFoot ).transform;
			}
		}
		m_CharacterReady = true;
	}

    void UpdateBoardIK()
    {
        if (!this.updateBoardRotation)
        {
            return;
        }

        if (SingletonMonoBehaviour<PlayerController>.Instance.OnGround)
        {
            if (SingletonMonoBehaviour<PlayerController>.Instance.FloorcastHasHitSomething() && !SingletonMonoBehaviour<PlayerController>.Instance.RagdollStatus)
            {
                m_BoardBoneRot.SetOffsetPos(SingletonMonoBehaviour<PlayerController>.Instance.GetFloorcastCenterPos());
                // The angle is negated outside forwards mode and scaled by the current IK weight,
                // so it grows and shrinks with the blend.
                m_BoardBoneRot.m_XAngle = SingletonMonoBehaviour<PlayerController>.Instance.m_SkateboardAngleController.CalculatedAngleLocal * ((SingletonMonoBehaviour<GameController>.Instance.ForwardsMode) ? 1 : -1) * m_FbbIK.solver.IKPositionWeight;

                if (Mathf.Abs(SingletonMonoBehaviour<PlayerController>.Instance.m_SkateboardAngleController.CalculatedAngleLocal) > m_AngleThreshold)
                {
                    // A blend in restarts only when IK is off or blending out, and starts from the
                    // current weight. An In or Stable-on state is left as it is.
                    if (!m_FbbIK.enabled || m_ikBlendState == EIkBlendState.Out)
                    {
                        m_FbbIK.enabled = true;
                        m_ikBlendState = EIkBlendState.In;
                        m_ikBlendCurrent = 0f;
                        m_ikBlendStart = m_FbbIK.solver.IKPositionWeight;

                    }
                }
                else
                {
                    // Small angles ease IK out. Losing the floorcast, ragdolling or leaving the
                    // ground switches it off at once.
                    TurnOffIK();
                }
            }
            else
            {
                TurnOffIK(true);
            }
        }
        else
        {
            TurnOffIK(true);
        }
        LimitIKPositionWeight();
    }

    void LimitIKPositionWeight()
    {
        if (m_FbbIK.enabled)
        {
            // Each foot effector weight is the blend transform's local y divided by 1.1. For
            // example, a local y of 0.55 gives 0.5.
            m_FbbIK.solver.leftFootEffector.positionWeight = m_FeetBlendIkLeft.localPosition.y / 1.1f;
            m_FbbIK.solver.rightFootEffector.positionWeight = m_FeetBlendIkRight.localPosition.y / 1.1f;
        }

    }

    public void UpdateIK()
    {
        if (this.m_CharacterReady)
        {
            this.UpdateBoardIK();
        }
        else
        {
            return;
        }

        // The timer counts up on every call, even in Stable. It is reset to 0 when a blend starts,
        // so the Lerp fraction runs from 0 to 1. With a duration of 0.5 and a start weight of 0.2,
        // In after 0.25 s gives Lerp(0.2, 1, 0.5) = 0.6.
        m_ikBlendCurrent += Time.deltaTime;
        switch (m_ikBlendState)
        {
            case EIkBlendState.In:
                m_FbbIK.solver.SetIKPositionWeight(Mathf.Lerp(m_ikBlendStart, 1f, m_ikBlendCurrent / m_ikBlendDuration));
                if (m_ikBlendCurrent >= m_ikBlendDuration)
                {
                    m_FbbIK.solver.SetIKPositionWeight(1f);
                    m_ikBlendState = EIkBlendState.Stable;
                }
                break;
            case EIkBlendState.Out:
                m_FbbIK.solver.SetIKPositionWeight(Mathf.Lerp(m_ikBlendStart, 0f, m_ikBlendCurrent / m_ikBlendDuration));
                if (m_ikBlendCurrent >= m_ikBlendDuration)
                {
                    m_FbbIK.solver.SetIKPositionWeight(0f);
                    m_ikBlendState = EIkBlendState.Stable;

                    //After blend, turnoff IK
                    m_FbbIK.enabled = false;
                    // Once the solver is off, the board angle and hip offset are cleared so they
                    // no longer hold the last slope values.
                    if (m_BoardBoneRot)
                    {
                        m_BoardBoneRot.m_XAngle = 0f;
                    }
                    if(m_HipsBoneRot)
                    {
						m_HipsBoneRot.m_PosOffset = Vector3.zero;
                    }
                }
                break;
        }

    }

    Vector3 RotateVector3(Vector3 front, Vector3 offset, Vector3 rotation)
    {
        Vector3 rotOffset = front - offset;
        rotOffset = Quaternion.Euler(rotation) * rotOffset;
        front = rotOffset + offset;
        return front;
    }

    /// <summary>
    /// Instant mode disables IK and clears the board angle and hip offset with no ramp. Otherwise a
    /// blend out starts only from Stable, so a running blend in finishes first, and the next call
    /// then starts the blend out.
    /// </summary>
    public void TurnOffIK(bool aInstantBlend = false)
    {
        if (aInstantBlend)
        {
            if (m_FbbIK.enabled)
            {
                if (m_BoardBoneRot)
                {
                    m_BoardBoneRot.m_XAngle = 0;
                }
                if (m_HipsBoneRot)
                {
					m_HipsBoneRot.m_PosOffset = Vector3.zero;
                }
                if (m_FbbIK)
                {
                    m_FbbIK.enabled = false;
                }

                m_ikBlendState = EIkBlendState.Stable;
            }
        }
        else if (m_FbbIK.enabled)
        {
            if (m_ikBlendState == EIkBlendState.Stable)
            {
                m_ikBlendState = EIkBlendState.Out;
                m_ikBlendCurrent = 0f;
                m_ikBlendStart = m_FbbIK.solver.IKPositionWeight;
            }
        }
    }



    void LateUpdate()
    {
		// Works only while the hips bone was found, the floorcast hits and IK is enabled.
		// Otherwise only the vertical hip offset is zeroed.
		if (null != m_HipsBoneRot)
		{
			if (SingletonMonoBehaviour<PlayerController>.Instance.FloorcastHasHitSomething() && m_FbbIK.enabled)
			{
				float cAngle = SingletonMonoBehaviour<PlayerController>.Instance.m_SkateboardAngleController.CalculatedAngleLocal;
				Vector3 cangleMultPort = new Vector3();
				// Combine PlayerController state with angle multiplier: Standing on uphill
				if (cAngle < 0f)
				{
					// A negative angle takes the uphill branch and is made positive so the trig
					// terms below stay non-negative. When neither the jump nor a trick applies,
					// cangleMultPort stays zero and the averaged offset decays to zero over the
					// sample window.
					cAngle *= -1f;
					if (SingletonMonoBehaviour<PlayerController>.Instance.IsHoldJumpActive)
					{
						cangleMultPort.y = CrouchHeightUphillScalar;
					}
					else if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null)
					{
						cangleMultPort = SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.UphillOffset;
					}
				}
				// Standing on downhill
				else
				{
					if (SingletonMonoBehaviour<PlayerController>.Instance.HoldJumpPressed)
					{
						cangleMultPort.y = CrouchHeightDownhillScalar;
						cangleMultPort.z = CrouchDownhillForwardOffset;
					}
					else if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null)
					{
						cangleMultPort = SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.DownhillOffset;
					}
				}
				// Calculates the distance from the pivot point (0.35) to the back of the board
				float sinAngle = Mathf.Tan(Mathf.Deg2Rad * cAngle) * 0.35f;    // opposite =  tan * adjacent   
				// At 20 degrees the first term is about 0.364 × 0.35 ≈ 0.127, and this term is
				// 0.35 − 0.940 × 0.35 ≈ 0.021.
				float cosAngle = 0.35f - Mathf.Cos(Mathf.Deg2Rad * cAngle) * 0.35f;       // adjacent = cos * hypotenuse

				float Y;
				Vector3 centerPos = SingletonMonoBehaviour<PlayerController>.Instance.GetFloorcastCenterPos();
				// Y is the floorcast point's height minus the hips' height, which is negative when
				// the floor is below. It scales only the y term.
				Y = centerPos.y - m_HipsBoneRot.transform.position.y;

				this.SetOffset(cangleMultPort.x, sinAngle * Y * cangleMultPort.y, cosAngle * cangleMultPort.z);
				// The averaged offset is multiplied by the IK weight, so it fades with the blend.
				m_HipsBoneRot.m_PosOffset = this.BlendOffset() * m_FbbIK.solver.IKPositionWeight;
				
			}
			else
			{
				m_HipsBoneRot.m_PosOffset.y = 0f;
			}
		}
    }

    /// <summary>
    /// Shifts the five-sample window left, dropping the oldest sample, and writes the newest sample
    /// into the last slot.
    /// </summary>
    void SetOffset(float x, float y, float z)
    {
        for (int i = 1; i < m_OffsetSamples.Length; i++)
        {
            m_OffsetSamples[i - 1] = m_OffsetSamples[i];
        }
        m_OffsetSamples[m_OffsetSamples.Length - 1] = new Vector3(x, y, z);
    }

    Vector3 BlendOffset()
    {
        var totalOffset = Vector3.zero;
        for (int i = 0; i < m_OffsetSamples.Length; i++)
        {
            totalOffset += m_OffsetSamples[i];
        }
        // A plain mean of the samples. One new sample of y 0.5 after four zero samples yields y
        // 0.1.
        float blend = 1.0f / m_OffsetSamples.Length;
        totalOffset.Scale(new Vector3(blend, blend, blend));
        return totalOffset;
    }
}
