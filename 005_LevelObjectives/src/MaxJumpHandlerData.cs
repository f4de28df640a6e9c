using UnityEngine;

/// <summary>
/// Data for a MaxJumpHandler: an ascent pushed by a decaying jump velocity against growing
/// gravity, an optional hang at the top, then a fall under GravityDescent.
/// </summary>
[CreateAssetMenu(menuName = "JumpHandlers/Max Jump Handler")]
public class MaxJumpHandlerData : JumpHandlerData
{
	[SerializeField] public float JumpVelocity = 12f;
	/// <summary>
	/// Change of the jump velocity per second while ascending; negative makes the push fade.
	/// </summary>
	[SerializeField] public float JumpVelocityAceleration = -20f;
	[SerializeField] public float GravityAscent = -20f;
	/// <summary>
	/// Change of the ascent gravity per second.
	/// </summary>
	[SerializeField] public float GravityAscentAcceleration = -10f;
	[SerializeField] public float GravityDescent = -30f;
	/// <summary>
	/// Seconds held at the top of the jump.
	/// </summary>
	[SerializeField] public float HangTime = 0.05f;
	/// <summary>
	/// Below this upward velocity time slows toward AscentSlowdownTimeScale.
	/// </summary>
	[SerializeField] public float AscentSlowdownVelocity = 3f;
	[SerializeField] public float AscentSlowdownTimeScale = 0.5f;
	//Boosts the jump velocity when the character is moving faster.
	[SerializeField] public float MultiplierBodge = 0.1f;

	public override JumpHandlerInstance CreateHandlerInstance()
	{
		return new MaxJumpHandler(this);
	}
}
