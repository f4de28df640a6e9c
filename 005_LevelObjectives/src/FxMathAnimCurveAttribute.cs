/// <summary>
/// Each constructor forwards its range, sample and multiplier arguments unchanged to the matching
/// IntegerAnimCurveAttribute constructor, adding no members or behaviour of its own.
/// </summary>
public class FxMathAnimCurveAttribute : IntegerAnimCurveAttribute
{
	public FxMathAnimCurveAttribute(float rangeBegin, float rangeEnd, float fixedSample)
		: base(rangeBegin, rangeEnd, fixedSample)
	{
	}

	public FxMathAnimCurveAttribute(float rangeBegin, float rangeEnd, float fixedSample, float multiplier)
		: base(rangeBegin, rangeEnd, fixedSample, multiplier)
	{
	}

	/// <summary>
	/// All seven arguments pass through in the same order to the base constructor.
	/// </summary>
	public FxMathAnimCurveAttribute(float rangeBegin, float rangeEnd, float fixedSample, float multiplier, float xMultiplier, float yMultipler, float tickness)
		: base(rangeBegin, rangeEnd, fixedSample, multiplier, xMultiplier, yMultipler, tickness)
	{
	}
}
