// Stand-in for NGUI's RealTime: time that ignores the time scale, taken from the engine's frame clock.
using UnityEngine;

public static class RealTime
{
	/// <summary>
	/// Unscaled game time since the start.
	/// </summary>

	static public float time { get { return Time.unscaledTime; } }

	/// <summary>
	/// Unscaled time the last frame took.
	/// </summary>

	static public float deltaTime { get { return Time.unscaledDeltaTime; } }
}
