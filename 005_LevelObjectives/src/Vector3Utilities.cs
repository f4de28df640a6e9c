using UnityEngine;

public class Vector3Utilities
{
	public static float SignedAngle(Vector3 vec1,Vector3 vec2,Vector3 vecUp){
		// 'v1' and 'v2' cross product Vector to find if it is to the left or right of v1.
		float result = Vector3.Angle(vec1,vec2);
		// The sign of the cross product along vecUp gives the turn direction; a zero dot product
		// gives Sign 1, so the angle stays positive.
		float dir = Mathf.Sign(Vector3.Dot(vecUp, Vector3.Cross(vec1, vec2)));
		return result*dir;
	}

}
