using UnityEngine;

public class TrackSplineWalker : MonoBehaviour 
{
	public float speed;
	public TrackRefSpline startSpline;
	public float startDist;
	
	public bool reset;
	public TrackRefSpline currentSpline;
	public float currentDist;
	
	/// <summary>
	/// Moves the object by speed metres per second along the track, starting again from
	/// startSpline/startDist whenever reset is ticked.
	/// </summary>
	public void Update () 
	{
		float deltaDist = Time.deltaTime * speed;
		
		// Reset is handled before the null check so a walker whose track ran out can be restarted.
		if(reset)
		{
			reset = false;
			currentSpline = startSpline;
			currentDist = startDist;
		}
		
		// this will be null when the track runs out
		if(currentSpline == null)
			return;
		
		// currentSpline and currentDist are rewritten in place, so the walk carries over spline
		// joins from frame to frame.
		WalkSpline(currentSpline, currentDist, deltaDist, out currentSpline, out currentDist);
		
		float f = currentSpline.DistanceToTF(currentDist);
		
		transform.position = currentSpline.InterpolateFast(f);
		transform.rotation = currentSpline.GetOrientationFast(f);
	}
	
	
	/// <summary>
	/// Moves dist by deltaDist, crossing connections at either end; returns the distance left over
	/// when an unconnected end stops the walk, otherwise 0.
	/// </summary>
	public static float WalkSpline(TrackRefSpline spline, float dist, float deltaDist, out TrackRefSpline result, out float end)
	{
		result = spline;
		
		// setup spline for interpolation
		if(!result.IsInitialized)
			result.RefreshImmediately();
		
		int counter = 0;
		end = dist + deltaDist;
		
		if(deltaDist > 0)
		{
			// Walk forward
			while(end > result.Length)
			{
				// Only logs; the loop keeps going, so a cycle of zero-length splines would never
				// end.
				if(counter++ > 100)
					Debug.LogError("Reached 100 iterations without terminating in Track2Spline, are we driving to space?!", spline.gameObject);
				
				// Only walk to the end of the current spline
				CurvySplineSegment end1 = CurvySpline_GetLastControlPoint.GetLastControlPoint(result);
		
				// Terminate when there is no connection to a new track
				CurvyConnection otherEnd = end1.ConnectionAny;
				if(otherEnd == null)
				{
					end = result.Length;
					// Leftover is the part of the step past this end, e.g. dist 8, deltaDist 5,
					// length 10 gives 3.
					return deltaDist - (result.Length-dist);
				}
				// walk onto the new Track2Spline
				CurvySplineSegment firstEnd = otherEnd.GetCounterpart(end1);
				
				// setup spline for interpolation
				if(!firstEnd.Spline.IsInitialized)
					firstEnd.Spline.RefreshImmediately();
				
				// Carries the overshoot onto the next spline, e.g. end 12 on a length 10 spline
				// becomes 2.
				end = end - result.Length;
				
				// walk to the start of the next Track2Spline
				deltaDist -= result.Length;
				result = (TrackRefSpline)firstEnd.Spline;
			}
		}
		else
		{
			// Walk backwards
			while(end < 0)
			{
				if(counter++ > 100)
					Debug.LogError("Reached 100 iterations without terminating in Track2Spline, are we driving to space?!", spline.gameObject);
				
				// Only walk to the start of the current spline
				CurvySplineSegment control = CurvySpline_GetLastControlPoint.GetFirstControlPoint(result);
				
				// Terminate when there is no connection to a new track
				CurvyConnection otherEnd = control.ConnectionAny;
				if(otherEnd == null)
				{
					end = 0;
					// Leftover is negative when walking backwards, e.g. dist 2, deltaDist -5 gives
					// -3.
					return deltaDist + dist;
				}
				// walk onto the new Track2Spline
				CurvySplineSegment lastCounter = otherEnd.GetCounterpart(control);
				
				// setup spline for interpolation
				if(!lastCounter.Spline.IsInitialized)
					lastCounter.Spline.RefreshImmediately();
				
				// Entering backwards lands at the start of the connected segment, so end is
				// shifted by that segment's distance along its spline.
				float t = lastCounter.LocalFToTF(0);
				
				// walk to the start of the next Track2Spline
				result = (TrackRefSpline)lastCounter.Spline;
				
				float fixMe = result.GetCachedFromTrack() != null ? result.GetCachedFromTrack().TFToDistance(t) : result.TFToDistance(t);
				end += fixMe;
				deltaDist += fixMe;
			}
		}
		
		return 0;
	}
}
