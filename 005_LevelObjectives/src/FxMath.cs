using System;
using UnityEngine;

/// <summary>
/// FxMath contains the methods and constants used in Fixed Point math.
/// </summary>
public class FxMath
{
	/// <summary>
	/// Holds the amount to shift left or right to.
	/// </summary>
	public const int SHIFT = 12;
	/// <summary>
	/// 2 as a Fixed Point int.
	/// </summary>
	public const int Two = 2 << SHIFT;
	/// <summary>
	/// 1 as a Fixed Point int.
	/// </summary>
	public const int One = 1 << SHIFT;
	/// <summary>
	/// 0.5 as a Fixed Point int.
	/// </summary>
	public const int Half = 1 << SHIFT >> 1;
	/// <summary>
	/// 0.25 as a Fixed point int.
	/// </summary>
	public const int Quarter = 1 << SHIFT >> 2;
	/// <summary>
	/// 0.125 as a Fixed point int.
	/// </summary>
	public const int Eighth = 1 << SHIFT >> 3;
	/// <summary>
	/// Zero as a Fixed point int. Yeah
	/// </summary>
	public const int Zero = 0;
	/// <summary>
	/// The Max value as one fixed point integer.
	/// </summary>
	public const int MaxValueFx = int.MaxValue - One;
	/// <summary>
	/// The float representation of <see cref="FxMath.MaxValueFx"/> when calling <see cref="FxMath.ToFloat(int)"/>.
	/// </summary>
	public const float MaxValueFloat = 524287f;
	/// <summary>
	/// The Minimum Value as one fixed point integer.
	/// </summary>
	public const int MinValueFx = int.MinValue + One;
	/// <summary>
	/// The float representation of <see cref="FxMath.MinValueFx"/> when calling <see cref="FxMath.ToFloat(int)"/>.
	/// </summary>
	public const float MinValueFloat = -524287f;
	/// <summary>
	/// Radians To Degrees represented as an Fixed point integer.
	/// </summary>
	public const int RadToDeg = 234683;
	/// <summary>
	/// PI represented as an Fixed point integer.
	/// </summary>
	public const int PI = 12868;
	/// <summary>
	/// PI/2 represented as an Fixed point integer.
	/// </summary>
	public const int PI_Half = 6434;
	/// <summary>
	/// 2*PI represented as an Fixed point integer.
	/// </summary>
	public const int PI_2 = 25736;

	/// <summary>
	/// Returns a float representation of Fixed Point number that was passed in.
	/// </summary>
	/// <param name="fixedVal"></param>
	/// <returns></returns>
	public static float ToFloat(int fixedVal)
	{
		// Division is done in double, so Half (2048) gives exactly 0.5f.
		return (float)(fixedVal / (double)One);
	}

	/// <summary>
	/// Returns an int representation of the fixed point number that was passed in.
	/// </summary>
	/// <param name="fixedVal"></param>
	/// <returns></returns>
	public static int ToInt(int fixedVal)
	{
		// The arithmetic shift floors toward negative infinity. -Half (-2048) gives -1, not 0.
		return fixedVal >> SHIFT;
	}

	/// <summary>
	/// Returns the amount as a Fixed Point integer.
	/// </summary>
	/// <param name="amount"></param>
	/// <returns></returns>
	public static int ToFixed(float amount)
	{
		// Rounds to the nearest step of 1/4096. A result beyond the int range is not clamped.
		return (int)Math.Round(amount * (double)One);
	}

	/// <summary>
	/// Converts the degrees integer to radians.
	/// </summary>
	/// <param name="amount"></param>
	/// <returns></returns>
	public static int DegToRadians(int amount)
	{
		return Div(amount, RadToDeg);
	}

	/// <summary>
	/// Converts the Radians integer to degrees.
	/// </summary>
	/// <param name="amount"></param>
	/// <returns></returns>
	public static int RadToDegrees(int amount)
	{
		return Mul(amount, RadToDeg);
	}

	/// <summary>
	/// Goes from an int and an float part into a fixed point number.
	/// </summary>
	/// <param name="intPart"></param>
	/// <param name="floatPart"></param>
	/// <returns></returns>
	public static int FromParts(int intPart, int floatPart)
	{
		// floatPart is in thousandths. FromParts(2, 500) gives 8192 + 2048000 / 1000 = 10240, that
		// is 2.5.
		int result = FxMath.ToFixed(intPart);

		if (floatPart != 0)
			result += FxMath.ToFixed(floatPart) / 1000;

		return result;
	}

	/// <summary>
	/// Multiplys the specified integers using fixed point.
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	public static int Mul(int a, int b)
	{
		// The product is formed in long so it cannot overflow before the shift. The cast back to
		// int then truncates. Mul(3*One, Half) gives 6144, that is 1.5.
		return (int)((long)a * (long)b >> SHIFT);
	}

	/// <summary>
	/// Divides the specified integers using fixed point.
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	public static int Div(int a, int b)
	{
		// a is shifted up before dividing so the fraction survives. Div(One, Two) gives 2048. A
		// zero b throws DivideByZeroException.
		return (int)(((long)a << SHIFT) / (long)b);
	}

	/// <summary>
	/// Calculates the square root of a Fixed point number with a set amount of iterations.
	/// </summary>
	/// <param name="a"></param>
	/// <param name="iterations"></param>
	/// <returns></returns>
	public static int Sqrt(int a, int iterations)
	{
		if (a < FxMath.Zero)
		{
			throw new ArithmeticException(jf.axu(375748975));
		}
		// Zero returns early because the Newton step would divide by num.
		if (a == FxMath.Zero)
		{
			return FxMath.Zero;
		}
		// Newton iteration starts from (a + One) / 2. Sqrt(16384) starts at 10240, then 8396, and
		// converges toward 8192, that is 2.0.
		int num = a + FxMath.One >> 1;
		for (int i = 0; i < iterations; i++)
		{
			num = num + FxMath.Div(a, num) >> 1;
		}

		return num;
	}

	/// <summary>
	/// Calculates the square root of a Fixed point number.
	/// </summary>
	/// <param name="a"></param>
	/// <returns></returns>
	public static int Sqrt(int a)
	{
		byte by = 8;
		// 409600 is 100.0 and 4096000 is 1000.0 in this format. Larger inputs get more iterations
		// to converge.
		if (a > 409600)
		{
			by = SHIFT;
		}
		if (a > 4096000)
		{
			by = 16;
		}
		return FxMath.Sqrt(a, (int)by);
	}

	/// <summary>
	/// This contains the first 90 degrees of pre-calculated sine values in Fixed Point integer format.
	/// </summary>
	private static int[] SinTable = new int[]{
		0,		   71,	  142,	 214,	285,	357,	428,	499,    570,    641,    711,   781,    851,    921,    990,   1060,
		1128,	  1197,   1265,   1333,   1400,   1468,   1534,   1600,   1665,   1730,   1795,   1859,   1922,   1985,   2048,   2109,
		2170,	  2230,   2290,   2349,   2407,   2464,   2521,   2577,   2632,   2686,   2740,   2793,   2845,   2896,   2946,   2995,
		3043,	  3091,   3137,   3183,   3227,   3271,   3313,   3355,   3395,   3434,   3473,   3510,   3547,   3582,   3616,   3649,
		3681,	  3712,   3741,   3770,   3797,   3823,   3849,   3872,   3895,   3917,   3937,   3956,   3974,   3991,   4006,   4020,
		4033,	  4045,   4056,   4065,   4073,   4080,   4086,   4090,   4093,   4095,   4096
	};

	/// <summary>
	/// This returns a fixed point approximation of the sine.
	/// </summary>
	/// <param name="angle"></param>
	/// <returns></returns>
	public static int Sin(int angle)
	{
		// The angle is reduced to whole degrees (iAngle) plus tenths (precision), and both
		// truncate. Quadrants above 90 mirror into the 0..90 table. For example 100.3 degrees maps
		// to 79 degrees with precision 7.
		int precision = 0;

		//validate and normalise the input
		while (angle < 0)
			angle += PI_2;

		//normalise the angle ([0, 2PI))
		if (angle > PI_2)
			angle = angle % PI_2;

		//convert the angle to whole degrees
		int iAngle = Mul(Mul(angle, 10), 23468);

		//[0, PI_2] or [0, 90 deg] - get the precision for interpolation.
		switch (angle)
		{
			case 0:
			case PI_Half:
			case PI:
			case PI + PI_Half:
			case PI_2:
				break;
			default:
				// This holds the tenths of a degree beyond iAngle. Only values 1..9 trigger
				// interpolation.
				precision = Mul(Mul(angle, 100), 23468) - iAngle * 10;
				break;
		}

		//max 90 deg, return as normal
		if (iAngle <= 90)
			return SinInternal(iAngle, precision);

		//90 < a < 180, return it's mirrored value
		if (iAngle <= 180)
			return precision > 0 && precision < 10 && iAngle < 180 ? SinInternal(179 - iAngle, 10 - precision) : SinInternal(180 - iAngle, precision);

		//180 < a < 270, return it's -ve mirrored value
		if (iAngle <= 270)
			return -SinInternal(iAngle - 180, precision);

		//270 < a < 360, return it's -ve mirrored value
		return precision > 0 && precision < 10 && iAngle < 360 ? -SinInternal(359 - iAngle, 10 - precision) : -SinInternal(360 - iAngle, precision);
	}

	/// <summary>
	/// uses linear interpolation to get a more refined sine value.
	/// </summary>
	/// <param name="angle"></param>
	/// <param name="precision"></param>
	/// <returns></returns>
	private static int SinInternal(int angle, int precision)
	{
		// angle < 90 keeps angle + 1 inside the 91-entry table. Interpolation adds diff *
		// precision / 10; a diff of 71 at precision 5 adds 35.
		if (precision > 0 && precision < 10 && angle < 90)
		{
			return FxMath.SinTable[angle] + Mul(Div(FxMath.SinTable[angle + 1] - FxMath.SinTable[angle], 10), precision);
		}
		else
		{
			return FxMath.SinTable[angle];
		}
	}

	/// <summary>
	/// This returns a fixed point approximation of the cos.
	/// </summary>
	/// <param name="angle"></param>
	/// <returns></returns>
	public static int Cos(int angle)
	{
		// Cos shares Sin's normalisation, so a negative sum is wrapped the same way.
		return Sin(angle + PI_Half);
	}

	/// <summary>
	/// Tangent - resulting in a fixed point integer.
	/// Warning: this is WIP and only here for test reasons.
	/// </summary>
	/// <param name="angle"></param>
	/// <returns></returns>
	[Obsolete("This is WIP")]
	public static int Tan(int angle)
	{
		int dividend = Cos(angle);
		if (dividend == 0) //DivideByZero
			return FxMath.MinValueFx; // MinValue
		return Div(Sin(angle), dividend);
	}

	/// <summary>
	/// Computes Arc Sine
	/// </summary>
	/// <remarks>
	/// https://github.com/Unity-Technologies/UnityCsReference/blob/master/Runtime/Export/Math.cs#L123
	/// </remarks>
	/// <param name="amount"></param>
	/// <returns></returns>
	public static int Asin(int amount)
	{
		// asin is odd, so the magnitude is evaluated and the sign restored at the end.
		bool neg = amount < 0;

		if (amount < 0)
			amount = -amount;
		// Magnitudes above One (1.0) have no arcsine and throw.
		if (amount > FxMath.One)
		{
			throw new ArithmeticException(jf.axu(375748957) + ToFloat(amount));
		}
		// Horner evaluation. Each step shifts back by SHIFT to stay in fixed point.
		int n1 = 35 * amount;
		n1 = ((n1 - 599880) >> FxMath.SHIFT) * amount;
		n1 = ((n1 + 1420468) >> FxMath.SHIFT) * amount;
		// The leading zero does not make this octal; C# reads it as decimal.
		n1 = ((n1 - 03592413) >> FxMath.SHIFT) * amount;
		n1 = (n1 + 26353447) >> FxMath.SHIFT;

		// At amount == One, Sqrt(0) returns 0 and the result is exactly PI_Half.
		int n2 = PI_Half - Mul(Sqrt(One - amount), n1);

		return neg ? -n2 : n2;
	}

	/// <summary>
	/// Computes Arc Tangent
	/// </summary>
	/// <remarks>Resultant angle is mapped to -FixedMath.PiOver2 and FixedMath.PiOver2</remarks>
	/// <returns>Arc Tan as a fixed integer</returns>
	/// <param name="amount">Amount.</param>
	public static int Atan(int amount)
	{
		// x / sqrt(1 + x*x) is the sine of the same angle. Atan(One) gives Asin of about 0.707,
		// roughly a quarter of PI.
		return FxMath.Asin(FxMath.Div(amount, FxMath.Sqrt(FxMath.One + FxMath.Mul(amount, amount))));
	}

	/// <summary>
	/// Computes Arc Tan2
	/// </summary>
	/// <remarks>Resultant angle is mapped to -FixedMath.PI and FixedMath.PI</remarks>
	/// <returns>Arc Tan 2 as a fixed integer</returns>
	public static int Atan2(int y, int x)
	{
		// Both zero has no defined angle, and Zero is returned instead of dividing.
		if (x == 0 && y == 0)
			return Zero;
		// With x zero the ratio is not used, which avoids Div by zero.
		int r = x != 0 ? Div(y, x) : 0;
		int theta;

		if (x > 0)
			theta = Atan(r);
		else if (x < 0)
		{
			// For negative x, PI - Atan(|r|) moves the angle into the left half-plane, and the
			// sign of y picks the half.
			if (y >= 0)
				theta = PI - Atan(Mathf.Abs(r));
			else
				theta = -(PI - Atan(Mathf.Abs(r)));
		}
		else
			theta = y < 0 ? -PI_Half : PI_Half;




		return theta;
	}
}
