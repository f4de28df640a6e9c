/// <summary>
/// Base easing curve: Get clamps the position to 0..1 and returns it unchanged, and the velocity is
/// always 1.
/// </summary>
public class Motion
{
	protected Motion()
	{
	}

	public virtual float Get(float position)
	{
		if (position > 1.0f)
		{
			position = 1.0f;
		}
		else if (position < 0.0f)
		{
			position = 0.0f;
		}

		return position;
	}

	public virtual float GetVelocity(float position)
	{
		return 1.0f;
	}
}
