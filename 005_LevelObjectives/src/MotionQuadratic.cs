/// <summary>
/// Quadratic easing f(t)=(1−b)·t²+b·t, which gives f(0)=0 and f(1)=1, with slope b at the start and
/// 2−b at the end. Input is clamped to 0..1, and b=1 gives a straight line.
/// </summary>
public class MotionQuadratic : Motion
{
	private float _A;
	private float _B;

	public MotionQuadratic(float b)
	{
		_B = b;
		_A = 1.0f - _B;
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

		return _A * linear * linear + _B * linear;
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

		return 2.0f * _A * linear + _B;
   }
}
