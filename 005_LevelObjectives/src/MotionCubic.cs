/// <summary>
/// Cubic easing f(t)=A·t³+B·t²+c·t with A=2c−2 and B=3−3c, which gives f(0)=0, f(1)=1 and slope c
/// at both ends. Input is clamped to 0..1. For example, with c=0, f(0.5)=−2·0.125+3·0.25=0.5.
/// GetVelocity returns the derivative.
/// </summary>
public class MotionCubic : Motion
{
	private float _A;
	private float _B;
	private float _C;

	public MotionCubic(float c)
	{
		_A = -2.0f + 2.0f * c;
		_B = 3.0f - 3.0f * c;
		_C = c;
	}

	public override float Get(float linear) 
	{
		if (linear > 1.0f)
		{
			linear = 1.0f;
		}
		else if (linear < 0.0f)
		{
			linear = 0.0f;
		}

		float lin2 = linear * linear;
		float lin3 = lin2 * linear;

		return _A * lin3 + _B * lin2 + _C * linear;
	}

   public override float GetVelocity(float linear) 
   {
		if (linear > 1.0f)
		{
			linear = 1.0f;
		}
		else if (linear < 0.0f)
		{
			linear = 0.0f;
		}

		// This derivative keeps the constant c term, so it reads c at t=0.
		return 3.0f * _A * linear * linear + 2.0f * _B * linear + _C;
   }
}
