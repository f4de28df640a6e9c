using UnityEngine;

/// <summary>
/// Used mostly to reset all the tweeners
/// </summary>
public class TweenHelper : MonoBehaviour
{
	public TweenPosition p_Position;

	public TweenRotation p_Rotation;

	public TweenScale p_Scale;

	public TweenAlpha p_Alpha;

	private void Awake()
	{
	}

	/// <summary>
	/// Puts all the tweens back to their first position
	/// </summary>
	public void Reset()
	{
		// Each call fetches the four tweeners again, replacing any inspector assignment. All four
		// must be on this object.
		this.p_Position = base.GetComponent<TweenPosition>();
		this.p_Rotation = base.GetComponent<TweenRotation>();
		this.p_Scale = base.GetComponent<TweenScale>();
		this.p_Alpha = base.GetComponent<TweenAlpha>();
		this.p_Position.ResetToBeginning();
		this.p_Position.enabled = false;
		this.p_Rotation.ResetToBeginning();
		this.p_Rotation.enabled = false;
		this.p_Scale.ResetToBeginning();
		this.p_Scale.enabled = false;
		this.p_Alpha.ResetToBeginning();
		this.p_Alpha.enabled = false;
	}

	/// <summary>
	/// Will play all the tweens associated with this object.
	/// </summary>
	public void PlayTweens()
	{
		// PlayForward carries on from the current position, so call Reset first to play from the
		// start.
		this.p_Position.PlayForward();
		this.p_Rotation.PlayForward();
		this.p_Scale.PlayForward();
		this.p_Alpha.PlayForward();
	}
}
