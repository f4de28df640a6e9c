/*
 * Mirrors a rotation across a coordinate plane by negating w and the component along that plane's
 * normal, since q and -q give the same rotation.
 */
using UnityEngine;

public static class QuaternionExtenstions
{
	public static Quaternion MirrorXYPlane (this Quaternion q)
	{
		return new Quaternion (q.x, q.y, -q.z, -q.w);
	}
	
	public static Quaternion MirrorYZPlane (this Quaternion q)
	{
		return new Quaternion (-q.x, q.y, q.z, -q.w);
	}
	
	public static Quaternion MirrorXZPlane (this Quaternion q)
	{
		return new Quaternion (q.x, -q.y, q.z, -q.w);
	}
}
