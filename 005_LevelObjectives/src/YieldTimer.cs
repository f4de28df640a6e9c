using UnityEngine;

/// <summary>
/// A timer which helps measure if we should yield across multiple frames.
/// </summary>
public class YieldTimer
{
	/// <summary>
	/// If you pass in this value, the timer will consider you always want to use realtime
	/// </summary>
	public const float realtimeThreshold = 0.05f;

	/// <summary>
	/// How much to allow to occur before timer thinks you want to yield
	/// </summary>
	public float maxProcessTime;
	/// <summary>
	/// When we last yielded
	/// </summary>
	float lastYieldTime;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="max">How much time before you want to have the timer report that you want to yield</param>
	public YieldTimer (float max)
	{
		maxProcessTime = max;
		lastYieldTime = Time.realtimeSinceStartup;
	}

	public static float NeverYieldTime {
		get {
			// With float.MaxValue the elapsed time never reaches the limit.
			return float.MaxValue;
		}
	}

	/// <summary>
	/// Generates a timer that will never yield, good for special cases
	/// </summary>
	public static YieldTimer NeverYield {
		get {
			return new YieldTimer (NeverYieldTime);
		}
	}

	/// <summary>
	/// Generates a timer that will always say to yield, good for special cases
	/// </summary>
	public static YieldTimer AlwaysYield {
		get {
			// A limit of 0 makes ShouldYield true on every call.
			return new YieldTimer (0);
		}
	}

	/// <summary>
	/// Checks to se if time is considered realtime (unscaled)
	/// </summary>
	public bool IsRealtime {
		get {
			// Limits under 0.05 seconds count as realtime, which includes AlwaysYield.
			return maxProcessTime < realtimeThreshold;
		}
	}

	/// <summary>
	/// Returns how long its been since the last yield
	/// </summary>
	public float processTime {
		get {
			return Time.realtimeSinceStartup - lastYieldTime;
		}
	}

	/// <summary>
	/// Queries the timer to see if you want to yield or not
	/// </summary>
	public bool ShouldYield ()
	{
		// A time of 0 is the ForceYield marker, so the next check always yields.
		if (lastYieldTime == 0) {
			return true;
		}
		return processTime >= maxProcessTime;
	}

	public void OffsetLastYieldTime ( float offset)
	{
		// A positive offset postpones the next yield; a negative one brings it closer.
		lastYieldTime += offset;
	}

	public void ForceYield ()
	{
		lastYieldTime = 0;
	}

	public void ResumedFromYield ()
	{
		lastYieldTime = Time.realtimeSinceStartup;
	}

	public YieldTimer Copy ()
	{
		YieldTimer t = new YieldTimer (this.maxProcessTime);
		// Copy keeps the same start time, so both timers yield at the same moment until one
		// resumes.
		t.lastYieldTime = this.lastYieldTime;
		return t;
	}
}
