using System;
using UnityEngine;

/// <summary>
/// Sits on a flyoff ramp's BoxCollider trigger. The ramp is split along its length into bail,
/// good and perfect regions, in that order; jumpRange is each region's share of the length (0-1).
/// </summary>
public class AirTrickSettings : MonoBehaviour
{
	[Serializable]
	public class FlyOffRegion
	{
		public float jumpRange;
		/// <summary>
		/// Scales the jump's vertical velocity.
		/// </summary>
		public float jumpScaleBoostAmount = 1f;
		/// <summary>
		/// Forward velocity the player takes off with.
		/// </summary>
		public float targetZVelocity = 10f;
	}

	public FlyOffRegion bailArea;
	public FlyOffRegion goodArea;
	public FlyOffRegion perfectArea;

	/// <summary>
	/// Score event fired by a perfect flyoff.
	/// </summary>
	[UILocalisation]
	public string m_Trickname;
	public float m_Score;
	public int m_StyleIndex;
}
