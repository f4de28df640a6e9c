/*
 * An editor-time track reference whose geometry is read from its first input connector: the Z gap
 * between the first input's and first output's alignment control points gives its length, and lane
 * splines come from the first input's lane control points. It links only to dynamic or static
 * references. It adds a terminator-count check on top of the base validation and draws wireframe
 * box gizmos in local or world space. It produces a DynamicTrack piece bound back to itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicTrackRef : TrackRefBase
{
	public TrackQueueItem TrackQueueItem;

	public static void Create()
	{
		TrackRefBase.Create<DynamicTrackRef>("Create DynamicTrack Ref");
	}

	/// <summary>
	/// Reads the Z of the first input's alignment control point, so inputs must hold at least one
	/// entry; boundsMaxZ likewise needs an output.
	/// </summary>
	public float boundsMinZ
	{
		get
		{
			return base.inputs[0].alignmentSplineCP.Position.z;
		}
	}

	public float boundsMaxZ
	{
		get
		{
			return base.outputs[0].alignmentSplineCP.Position.z;
		}
	}

	/// <summary>
	/// Example: an input alignment point at Z 10 and an output at Z 60 give 50. The result is
	/// negative if the output lies behind the input.
	/// </summary>
	public float boundsLengthZ
	{
		get
		{
			return boundsMaxZ - boundsMinZ;
		}
	}

	public TrackRefSpline alignmentSpline
	{
		get
		{
			return (TrackRefSpline)base.inputs[0].alignmentSplineCP.Spline;
		}
	}

	public int laneCount
	{
		get
		{
			return base.inputs[0].laneCPs.Count;
		}
	}

	public TrackRefSpline GetLane(int a)
	{
		return (TrackRefSpline)base.inputs[0].laneCPs[a].Spline;
	}

	/// <summary>
	/// Linear search over the first input's lanes; returns -1 when the spline is not one of them.
	/// </summary>
	public int FindLaneId(TrackRefSpline a)
	{
		for (int i = 0; i < laneCount; i++)
		{
			if (base.inputs[0].GetLane(i) == a)
			{
				return i;
			}
		}
		return -1;
	}

	public override bool CanConnectToType(TrackRefBase a)
	{
		return a is DynamicTrackRef || a is StaticTrackRef;
	}

	/// <summary>
	/// Runs the base check first so its result is kept, then fails when the alignment spline's
	/// transform has two or fewer children. Here doFix only decides whether the error is logged;
	/// nothing in this override changes the count.
	/// </summary>
	public override bool ValidateSetupForReference(bool doFix = true)
	{
		bool result = base.ValidateSetupForReference(doFix);
		int childCount = alignmentSpline.transform.childCount;
		if (childCount <= 2)
		{
			if (doFix)
			{
				Debug.LogError("Track path must have at least 3 terminators");
			}
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Maps the four floor corners of b through this object's transform and then through a_parent,
	/// and draws the bottom rectangle, four vertical edges and the top rectangle. heightOffset is
	/// added after the first TransformPoint, so the height is measured in that transformed space
	/// rather than in b's local space.
	/// </summary>
	public void DrawBoundsLocal(Transform a_parent, Bounds b)
	{
		Vector3 minXMinZ = new Vector3(0f, b.min.y, 0f);
		Vector3 maxXMinZ = minXMinZ;
		Vector3 maxXMaxZ = minXMinZ;
		Vector3 minXMaxZ = minXMinZ;
		// The chained assignments fill each corner's X and Z. For b from (0,0,0) to (2,1,4) the
		// corners become (0,0,0), (2,0,0), (2,0,4) and (0,0,4), all at b.min.y.
		maxXMinZ.z = (minXMinZ.z = b.min.z);
		minXMaxZ.z = (maxXMaxZ.z = b.max.z);
		minXMaxZ.x = (minXMinZ.x = b.min.x);
		maxXMaxZ.x = (maxXMinZ.x = b.max.x);
		minXMinZ = base.transform.TransformPoint(minXMinZ);
		maxXMinZ = base.transform.TransformPoint(maxXMinZ);
		maxXMaxZ = base.transform.TransformPoint(maxXMaxZ);
		minXMaxZ = base.transform.TransformPoint(minXMaxZ);
		Gizmos.DrawLine(a_parent.TransformPoint(minXMinZ), a_parent.TransformPoint(maxXMinZ));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMinZ), a_parent.TransformPoint(maxXMaxZ));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMaxZ), a_parent.TransformPoint(minXMaxZ));
		Gizmos.DrawLine(a_parent.TransformPoint(minXMaxZ), a_parent.TransformPoint(minXMinZ));
		Vector3 heightOffset = new Vector3(0f, b.size.y, 0f);
		Gizmos.DrawLine(a_parent.TransformPoint(minXMinZ), a_parent.TransformPoint(minXMinZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMinZ), a_parent.TransformPoint(maxXMinZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMaxZ), a_parent.TransformPoint(maxXMaxZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(minXMaxZ), a_parent.TransformPoint(minXMaxZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(minXMinZ + heightOffset), a_parent.TransformPoint(maxXMinZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMinZ + heightOffset), a_parent.TransformPoint(maxXMaxZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(maxXMaxZ + heightOffset), a_parent.TransformPoint(minXMaxZ + heightOffset));
		Gizmos.DrawLine(a_parent.TransformPoint(minXMaxZ + heightOffset), a_parent.TransformPoint(minXMinZ + heightOffset));
	}

	/// <summary>
	/// Draws the same twelve-edge wireframe as DrawBoundsLocal, but b is taken as already in world
	/// space, so no transforms are applied.
	/// </summary>
	public void DrawBoundsWorld(Bounds b)
	{
		Vector3 minXMinZ = new Vector3(0f, b.min.y, 0f);
		Vector3 maxXMinZ = minXMinZ;
		Vector3 maxXMaxZ = minXMinZ;
		Vector3 minXMaxZ = minXMinZ;
		maxXMinZ.z = (minXMinZ.z = b.min.z);
		minXMaxZ.z = (maxXMaxZ.z = b.max.z);
		minXMaxZ.x = (minXMinZ.x = b.min.x);
		maxXMaxZ.x = (maxXMinZ.x = b.max.x);
		Gizmos.DrawLine(minXMinZ, maxXMinZ);
		Gizmos.DrawLine(maxXMinZ, maxXMaxZ);
		Gizmos.DrawLine(maxXMaxZ, minXMaxZ);
		Gizmos.DrawLine(minXMaxZ, minXMinZ);
		Vector3 heightOffset = new Vector3(0f, b.size.y, 0f);
		Gizmos.DrawLine(minXMinZ, minXMinZ + heightOffset);
		Gizmos.DrawLine(maxXMinZ, maxXMinZ + heightOffset);
		Gizmos.DrawLine(maxXMaxZ, maxXMaxZ + heightOffset);
		Gizmos.DrawLine(minXMaxZ, minXMaxZ + heightOffset);
		Gizmos.DrawLine(minXMinZ + heightOffset, maxXMinZ + heightOffset);
		Gizmos.DrawLine(maxXMinZ + heightOffset, maxXMaxZ + heightOffset);
		Gizmos.DrawLine(maxXMaxZ + heightOffset, minXMaxZ + heightOffset);
		Gizmos.DrawLine(minXMaxZ + heightOffset, minXMinZ + heightOffset);
	}

	/// <summary>
	/// The new piece receives this reference through SetReference before it is returned.
	/// </summary>
	public override TrackBase CreateTrackPiece()
	{
		DynamicTrack dynamicTrack = DynamicTrack.Create();
		dynamicTrack.SetReference(this);
		return dynamicTrack;
	}
}
