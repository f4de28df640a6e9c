/*
 * Tracks a position along a chain of lane splines as a TF on the current lane. When the position
 * runs past a lane's end, it moves to the lane linked from that lane's last control point. The
 * lane setter caches the baked spline used for distance and TF conversions, so lanes must be set
 * through it. Advancing by distance, snapping to the nearest point and sampling ahead all find
 * nextLane lazily and consume it.
 */
using UnityEngine;
using ResourceMan;

public class TrackLane
{
	private TrackRefSpline laneSpline;
	private ICurvyBaked laneSplineBaked;

	/// <summary>
	/// TF on the current lane, normally 0..1; it is set to 1 when the lane ran out and had no
	/// successor.
	/// </summary>
	public float lanePosition;
	public float laneStartingPosition;

	public TrackRefSpline nextLane;
	/// <summary>
	/// TF on nextLane where the current lane joins it.
	/// </summary>
	public float nextLaneStartingPosition;

	public TrackRefSpline lane
	{
		get
		{
			return laneSpline;
		}
		set
		{
			// Only a different spline refreshes the baked cache.
			if (laneSpline != value)
			{
				laneSpline = value;

				if (laneSpline != null)
				{
					laneSplineBaked = laneSpline.owner.owner.GetCachedSpline(laneSpline);
				}
				else
				{
					laneSplineBaked = null;
				}
			}
		}
	}
	
	public ICurvyBaked laneBaked{
		get { return laneSplineBaked; }
	}
	/// <summary>
	/// Distance is in world units, and any overshoot recurses onto the following lanes: at 80 units
	/// on a 100-unit lane, advancing 50 moves to the next lane and advances 30 from its join TF.
	/// </summary>
	public void AdvancePosition(float distance){
		var posWorldDistance = laneBaked.TFToDistance(lanePosition);
		if (posWorldDistance + distance > lane.Length){
			if (nextLane == null){UpdateNextLane();}
			if (nextLane != null){
				distance -= (lane.Length - posWorldDistance);
				lane = nextLane;
				lanePosition = nextLaneStartingPosition;
				nextLane = null;
				AdvancePosition(distance);
				return;
			}
			else{
				// With no successor, the position clamps to the lane's end.
				lanePosition = 1;
				return;
			}
		}
		posWorldDistance += distance;
		lanePosition = laneBaked.DistanceToTF(posWorldDistance);
	}

	public void UpdateClosestPosition(Vector3 position){
		if (lane != null && lane.IsInitialized){
			// The successor is refreshed when it is unknown or when it points at the lane itself.
			if (nextLane == null || nextLane == lane){UpdateNextLane();}
			lanePosition = GetClosestPointOnLaneToPosition(position);

			// A value above 1 means a point on the next lane: with a join TF of 0.2 and a nearest
			// TF of 0.5 there, 1.3 becomes 0.3 + 0.2 = 0.5.
			if (lanePosition > 1){
				lane = nextLane;
				lanePosition -= 1;
				lanePosition += nextLaneStartingPosition;
				UpdateNextLane();
			}
		}
	}

	public Vector3 GetPosition(float distOnLane=0){
		if (!lane.IsInitialized){
			lane.RefreshImmediately();
		}
		// Lookahead is converted to TF with the current lane's length. Overflow past 1 is rescaled
		// to the next lane: on a 100-unit lane, TF 1.2 is 20 units, which is 0.4 past the join TF
		// on a 50-unit next lane.
		float cachedPos = lanePosition + (distOnLane/lane.Length);
		if (cachedPos > 1){
			if (nextLane == null){
				UpdateNextLane();
			}

			if (nextLane != null){
				cachedPos --;
				cachedPos = (cachedPos*lane.Length)/nextLane.Length;
				ICurvyBaked nextBaked = nextLane.owner.owner.GetCachedSpline(nextLane);
				return nextBaked.Interpolate(cachedPos + nextLaneStartingPosition);
			}
			// No successor, so it clamps to the end of the current lane.
			cachedPos = 1;
		}
		return laneBaked.Interpolate(cachedPos);
	}

	public Vector3 GetTangent(){
		if(lane != null){
			return laneBaked.GetTangentFast(lanePosition);
		}
		return Vector3.zero;
	}

	public Quaternion GetOrientation(){
		if(lane != null){
			return laneBaked.GetOrientationFast(lanePosition);
		}
		return Quaternion.identity;
	}

	public TrackBase GetTrack()
	{
		return lane.owner.owner;
	}

	public TrackNode GetTrackNode()
	{
		return lane.owner.owner.parentNode;
	}
	
	private void UpdateNextLane(){
		// Follows the connection on the last control point; with no connection, nextLane keeps its
		// previous value.
		if (lane.ControlPoints != null && lane.ControlPoints.Count > 0){
			var lastSegment = lane.ControlPoints[lane.ControlPoints.Count-1];
			
			var connection = lastSegment.Connection;

			if (connection != null){
				var nextLaneSegment = connection.Other;
				nextLane = (TrackRefSpline)nextLaneSegment.Spline;
				nextLaneStartingPosition = nextLane.SegmentToTF(nextLaneSegment);
			}
		}
	}

	private float GetClosestPointOnLaneToPosition(Vector3 position){
		float cached = laneBaked.GetNearestPointTFCatmulRom(position);
		
		if (nextLane == null) return cached;

		// The next lane is only checked when it joins at TF 0 or when the nearest point sits at
		// this lane's end.
		if (nextLaneStartingPosition > 0 && cached < 1) return cached;

		// We need to try the next lane too
		if (!nextLane.IsInitialized) nextLane.RefreshImmediately();
		
		ICurvyBaked nextBaked = nextLane.owner.owner.GetCachedSpline(nextLane);
		float nextCached = nextBaked.GetNearestPointTFCatmulRom(position);
		
		// Compare positions
		var cachedSqrDist = (laneBaked.InterpolateFast(cached) - position).sqrMagnitude;
		var nextCachedSqrDist = (nextLane.InterpolateFast(nextCached) - position).sqrMagnitude;
		
		// On a tie, the next lane wins.
		if (cachedSqrDist < nextCachedSqrDist) return cached;

		// The result goes above 1 to show the point is on the next lane, by its TF past that
		// lane's start TF.
		return 1 + nextCached - nextLaneStartingPosition;
	}
}
