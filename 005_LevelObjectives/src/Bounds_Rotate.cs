/*
 * Builds axis-aligned bounds around a box after its corners are rotated about a pivot or
 * transformed by a matrix. Both methods take the eight corners from min and max, move each one,
 * then grow a fresh Bounds around the moved corners. The result holds the whole moved box, and for
 * rotations off the axes it is usually larger than the box.
 */
using UnityEngine;

/// <summary>
/// Bounds extension.
/// </summary>
public static class Bounds_Rotate
{
	/// <summary>
	/// Rotate the the specified bounds by the quaternion and pivot.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="pivot">Pivot.</param>
	public static Bounds Rotate( this Bounds bounds, Quaternion rotation, Vector3 pivot )
	{
		Vector3[] points;
		int i;
		int j;
		Vector3 min;
		Vector3 max;
		min = bounds.min;
		max = bounds.max;
		points = new Vector3[ 8 ];
		// Each corner is shifted so that the pivot is the origin, rotated, then shifted back; for
		// example pivot (1,0,0), corner (2,0,0) and 90 degrees about y give (1,0,-1).
		points[ 0 ] = rotation * (new Vector3( min.x, min.y, min.z ) - pivot) + pivot;
		points[ 1 ] = rotation * (new Vector3( max.x, min.y, min.z ) - pivot) + pivot;
		points[ 2 ] = rotation * (new Vector3( min.x, max.y, min.z ) - pivot) + pivot;
		points[ 3 ] = rotation * (new Vector3( max.x, max.y, min.z ) - pivot) + pivot;
		points[ 4 ] = rotation * (new Vector3( min.x, min.y, max.z ) - pivot) + pivot;
		points[ 5 ] = rotation * (new Vector3( max.x, min.y, max.z ) - pivot) + pivot;
		points[ 6 ] = rotation * (new Vector3( min.x, max.y, max.z ) - pivot) + pivot;
		points[ 7 ] = rotation * (new Vector3( max.x, max.y, max.z ) - pivot) + pivot;
		Bounds result;
		result = new Bounds();
		// The center is set to the corner average before encapsulating because a new Bounds starts
		// at the origin with zero size, and Encapsulate would otherwise stretch it to include the
		// origin.
		for (i = 0; i < 8; i++)
			result.center += points[ i ];
		result.center = result.center / 8.0f;
		for (j = 0; j < 8; j++)
			result.Encapsulate( points[ j ] );
		return result;
	}
	
	/// <summary>
	/// Tranform the specified bounds by the Matrix4x4.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	/// <param name="transform">Transform.</param>
	public static Bounds Tranform( this Bounds bounds, Matrix4x4 transform )
	{
		Vector3[] points;
		int i;
		int j;
		Vector3 min;
		Vector3 max;
		min = bounds.min;
		max = bounds.max;
		points = new Vector3[ 8 ];
		// MultiplyPoint applies translation as well as rotation and scale, so this method can also
		// move and resize the box.
		points[ 0 ] = transform.MultiplyPoint( new Vector3( min.x, min.y, min.z ) );
		points[ 1 ] = transform.MultiplyPoint( new Vector3( max.x, min.y, min.z ) );
		points[ 2 ] = transform.MultiplyPoint( new Vector3( min.x, max.y, min.z ) );
		points[ 3 ] = transform.MultiplyPoint( new Vector3( max.x, max.y, min.z ) );
		points[ 4 ] = transform.MultiplyPoint( new Vector3( min.x, min.y, max.z ) );
		points[ 5 ] = transform.MultiplyPoint( new Vector3( max.x, min.y, max.z ) );
		points[ 6 ] = transform.MultiplyPoint( new Vector3( min.x, max.y, max.z ) );
		points[ 7 ] = transform.MultiplyPoint( new Vector3( max.x, max.y, max.z ) );
		Bounds result;
		result = new Bounds();
		// As in Rotate, centering first keeps the origin out of the result.
		for (i = 0; i < 8; i++)
			result.center += points[ i ];
		result.center = result.center / 8.0f;
		for (j = 0; j < 8; j++)
			result.Encapsulate( points[ j ] );
		return result;
	}
}
