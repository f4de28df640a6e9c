using UnityEngine;

/// <summary>
/// Inform the inspector that the numbers that are to be used are float.
/// </summary>
public class FxMathRange : PropertyAttribute
{
	/// <summary>
	/// Stores the left bounderies value.
	/// </summary>
	public float leftValue = 0f;

	/// <summary>
	/// Stores the right bounderies value.
	/// </summary>
	public float rightValue = 0f;

	/// <summary>
	/// Bounds are stored as given; nothing here checks that leftValue is below rightValue.
	/// </summary>
	public FxMathRange(float leftValue, float rightValue)
	{
		this.leftValue = leftValue;
		this.rightValue = rightValue;
	}
}
