/*
 * Per-ramp component holding the transfer flag, the trigger extension height, a normalized window,
 * two curves and a QuarterPipeState asset.
 */
using UnityEngine;

public class QuarterPipeTriggerData : MonoBehaviour
{
	[Tooltip("Is this a spine ramp that will allow the player to transfer? or just a trick ramp")]
	public bool AllowTransfer;
	public float ExtensionHeight; // how far up the ramp does the jump trigger resize
	public Vector2 AirEnabledNormalizedWindow = new Vector2 (0.25f, 0.76f);
	public bool LowLeft;
	public bool LowRight;
	/// <summary>
	/// Both curves default to an ease from 0 to 1 over the range 0 to 1.
	/// </summary>
	public AnimationCurve ForwardCurve = AnimationCurve.EaseInOut (0.0f, 0.0f, 1.0f, 1.0f);
	public AnimationCurve ReverseCurve = AnimationCurve.EaseInOut (0.0f, 0.0f, 1.0f, 1.0f);
	public QuarterPipeState State;
}
