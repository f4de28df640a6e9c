/*
 * Holds the height curve, the rotation curve and the duration used for a wall ride.
 */
using UnityEngine;

public class WallRideSettings : MonoBehaviour
{
	public AnimationCurve m_wallRideHeight;
	public AnimationCurve m_WallRideRotation;
	public float m_wallRideDuration=1f;
}
