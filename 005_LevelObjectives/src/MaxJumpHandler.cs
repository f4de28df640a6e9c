/*
 * Integrates a vertical jump one step per Update call through a small state machine. BeginJump
 * sets the starting velocity and enters Ascending. In Ascending, velocity is driven by the jump
 * and ascent-gravity terms, which themselves accelerate, until it stops being positive. An
 * optional hang time follows, then Descending under descent gravity. Update takes the current
 * height and returns the new one, keeping the velocity between calls.
 */
using UnityEngine;

public class MaxJumpHandler : JumpHandlerInstance
{
	public enum eState
	{
		Idle,
		Ascending,
		HangTime,
		Descending
	}

	private float pVelocity;
	public MaxJumpHandlerData Data;

	public float GravityAscent;
	public float JumpVelocity;
	private eState state;
	float hangTime;
	float lastPVelocity;

	public MaxJumpHandler(MaxJumpHandlerData d)
	{
		Data = d;
	}

	public override bool IsDescending { get { return pVelocity <= 0; } }
	public override JumpHandlerData DataBase { get { return Data; } }

	public override void Reset()
	{
		pVelocity = 0;
		state = eState.Idle;
	}

	public override float Update(float pY, float deltaTime)
	{
		switch (state)
		{
			case eState.Ascending:
				// ascentScale goes from 0 at or above AscentSlowdownVelocity to 1 at velocity 0.
				// E.g. half the slowdown velocity gives 0.5, squared to 0.25, so the step is
				// scaled a quarter of the way from 1 toward AscentSlowdownTimeScale for all four
				// integrations below.
				float ascentScale = 1 - Mathf.Clamp01(pVelocity / Data.AscentSlowdownVelocity);

				if (pVelocity <= Data.AscentSlowdownVelocity)
				{
					deltaTime *= Mathf.Lerp(1, Data.AscentSlowdownTimeScale, ascentScale * ascentScale);
				}

				pY += pVelocity * deltaTime;
				lastPVelocity = pVelocity;
				pVelocity += JumpVelocity * deltaTime;
				pVelocity += GravityAscent * deltaTime;
				JumpVelocity += Data.JumpVelocityAceleration * deltaTime;
				GravityAscent += Data.GravityAscentAcceleration * deltaTime;

				// Only the step where velocity crosses from positive to non-positive leaves
				// Ascending.
				if (lastPVelocity > 0 && pVelocity <= 0)
				{
					if (Data.HangTime > 0)
					{
						state = eState.HangTime;
					}
					else
					{
						state = eState.Descending;
					}
				}
				break;
			case eState.HangTime:
				// Height and velocity are frozen here; pVelocity keeps its post-apex non-positive
				// value, so IsDescending is already true.
				hangTime += deltaTime;
				if (hangTime > Data.HangTime)
				{
					state = eState.Descending;
				}
				break;
			// Idle also integrates GravityDescent, so after Reset the height still changes under
			// descent gravity.
			case eState.Idle:
			case eState.Descending:
				pY += pVelocity * deltaTime;
				pVelocity += Data.GravityDescent * deltaTime;
				break;
		}

		return pY;
	}

	public override void BeginJump(float velocity, float speedScale = 1)
	{
		state = eState.Ascending;
		GravityAscent = Data.GravityAscent;

		//The jump height is scaled based on game speed, using (speedScale - 1) * MultiplierBodge.
		
		//The motivation for scaling is is speed vs movement speed.  If we allow the camera to move down as well, it looks nicer.
		//It is however a hack.
		pVelocity = JumpVelocity = Data.JumpVelocity + Data.JumpVelocity * ((Mathf.Max(1, speedScale) - 1) * Data.MultiplierBodge);
		// The hang timer restarts here, not in Reset.
		hangTime = 0;
	}
}
