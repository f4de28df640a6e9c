/*
 * Extension helpers that turn Bounds into its eight corners and scale Bounds about a pivot.
 */
using UnityEngine;

public static class Bounds_ToPoints
{
	/// <summary>
	/// To vertices.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	public static Vector3[] ToPoints( this Bounds bounds )
	{
		// The corner order matches Rotate and Tranform: bit 0 of the index picks max x, bit 1 max
		// y and bit 2 max z.
		Vector3[] points = new Vector3[ 8 ];
		points[ 0 ] = new Vector3( bounds.min.x, bounds.min.y, bounds.min.z );
		points[ 1 ] = new Vector3( bounds.max.x, bounds.min.y, bounds.min.z );
		points[ 2 ] = new Vector3( bounds.min.x, bounds.max.y, bounds.min.z );
		points[ 3 ] = new Vector3( bounds.max.x, bounds.max.y, bounds.min.z );
		points[ 4 ] = new Vector3( bounds.min.x, bounds.min.y, bounds.max.z );
		points[ 5 ] = new Vector3( bounds.max.x, bounds.min.y, bounds.max.z );
		points[ 6 ] = new Vector3( bounds.min.x, bounds.max.y, bounds.max.z );
		points[ 7 ] = new Vector3( bounds.max.x, bounds.max.y, bounds.max.z );
		return points;
	}

	public static Bounds Scale( this Bounds bounds, Vector3 scale, Vector3 pivot )
	{
		// The center's offset from the pivot is scaled per axis; for example center (2,0,0), pivot
		// zero and scale (3,1,1) give center (6,0,0).
		bounds.center = Vector3.Scale( bounds.center - pivot, scale ) + pivot;
		bounds.extents = Vector3.Scale( bounds.extents, scale );
		return bounds;
	}
}
