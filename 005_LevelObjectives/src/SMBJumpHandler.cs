using UnityEngine;

/// <summary>
/// Data for a JumpHandler
/// </summary>
[CreateAssetMenu(menuName = "JumpHandlers/SMB Jump Handler")]
public class SMBJumpHandlerData : JumpHandlerData
{
    //9.81 fine - that's real gravity, but a little slow for playability
	[SerializeField] public float Gravity = -13f;
	/// <summary>
	/// Floor on falling speed; gravity is clamped to this after every step, so a long fall never
	/// accelerates past it.
	/// </summary>
	[SerializeField] public float MinVelocityY = -1000f;
	[SerializeField] public float JumpVelocity = 12f;
	/// <summary>
	/// Base rise above the take-off height, before any speed boost.
	/// </summary>
	[SerializeField] public float JumpHeight = 1.3f;
    //Boosts the jump height when the character is moving faster.
	[SerializeField] public float MultiplierBodge = 10f;

	public override JumpHandlerInstance CreateHandlerInstance()
	{
		// Each call builds a fresh handler, so jump state is per instance while the tuning data is
		// shared.
		return new SMBJumpHandler(this);
	}
}

/// <summary>
/// This class tries to replicate the mario brothers jumping style
/// </summary>
public class SMBJumpHandler : JumpHandlerInstance
{
	#region "Data":

	public SMBJumpHandlerData Data;

	#endregion
	#region "Core Implementation":

	public enum eState
	{
		Idle,
		Ascending,
	}

	private float m_Velocity;
	private eState m_State;
	private float m_TargetY;

	/// <summary>
	/// Constructor
	/// </summary>
	public SMBJumpHandler(SMBJumpHandlerData data)
	{
		Data = data;
	}

	/// <summary>
	/// Property that determines if we are descending
	/// </summary>
	public override bool IsDescending
	{
		// Zero velocity counts as descending, so the frame the ascent is capped also reads as
		// falling.
		get { return m_Velocity <= 0f; }
	}

	/// <summary>
	/// Property to get the underlying jump handler data (exposed to the user so they can change stuff)
	/// </summary>
	public override JumpHandlerData DataBase
	{
		get { return Data; }
	}

	/// <summary>
	/// Reset the jump handler - rest our velocity, set our state to Idle
	/// </summary>
	public override void Reset()
	{
		m_Velocity = 0f;
		m_State = eState.Idle;
	}

	/// <summary>
	/// Update the Jump System
	/// </summary>
	public override float Update(float currentY, float deltaTime)
	{
        //Apply velocity to Y coordinate
        currentY += m_Velocity * deltaTime;
        //Apply gravity to velocity
        m_Velocity += Data.Gravity * deltaTime;
		//Limit Min Velocity
        if (m_Velocity < Data.MinVelocityY)
        {
			m_Velocity = Data.MinVelocityY;
		}
		//This handles the case where the game lags out a bit during jump - secretly player
		//could jump higher, don't want to allow that
        if (m_State == eState.Ascending && currentY >= m_TargetY)
        {
            // Snapping to the target and zeroing velocity makes a long frame unable to overshoot
            // the jump height; falling then starts from rest under gravity.
            currentY = m_TargetY;
            m_State = eState.Idle;
            m_Velocity = 0f;
        }

		return currentY;
	}

	/// <summary>
	/// Begin a jump
	/// </summary>
	public override void BeginJump(float currentY, float speedMultiplier = 1.0f)
	{
		// Speeds below 1 are treated as 1, so slow movement never shortens a jump below
		// JumpHeight.
		float yVelocityMultiplier = Mathf.Max(1f, speedMultiplier);
        // Example with the defaults: speedMultiplier 1.2 gives 1.3 + 1.3 * 0.2 * 10 = 3.9 units
        // above currentY.
        m_TargetY = currentY + Data.JumpHeight + Data.JumpHeight * (yVelocityMultiplier - 1f) * Data.MultiplierBodge;

        m_State = eState.Ascending;
		// Ascent ends only when Update reaches m_TargetY; if gravity stops the rise first, the
		// state stays Ascending until Reset.
		m_Velocity = Data.JumpVelocity;
	}

	#endregion
}
