using System.Collections;
using UnityEngine;

// A little script designed to add and remove controlpoints during run-time
public class MouseAddControlPoint : MonoBehaviour {
	private CurvySpline Spline;
	private SplineWalkerDistance Walker;
	public bool RemoveUnusedSegments = true; // for demo purposes

	// Use this for initialization
	IEnumerator Start () {
		// Assumes the CurvySpline is on the same object and a SplineWalkerDistance exists in the
		// scene.
		Spline = GetComponent<CurvySpline>();

		// get the object to move and get its walker-component
		Walker = FindObjectOfType(typeof(SplineWalkerDistance)) as SplineWalkerDistance;

		// wait until spline is ready
		while (!Spline.IsInitialized)
			yield return 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 pos = Input.mousePosition;
			// ScreenToWorldPoint needs a depth; points are placed 10 units in front of the main
			// camera.
			pos.z = 10;

			// determine world position of the mouse pointer
			pos = Camera.main.ScreenToWorldPoint(pos);

			// create a new controlpoint at that position
			Spline.Add(new Vector3[] { pos });

			// after adding the new controlpoint, the new structure will
			// look like: [previous segments] - [NEW segment]
			// SplinePosition will stay at the current segment,
			// therefore we might want to delete all other segements.
			// 
			// This will happen automatically if we move forward
			// (controlpoint will be deleted when left behind) but not
			// if the "walker" stops. This behaviour may result in very
			// large splines on which the walker stops for a long time.
			if (RemoveUnusedSegments)
			{
				// if the current segment is not the first of the spline, delete
				// all other segments and inform the walker
				CurvySplineSegment currentSegment = Spline.DistanceToSegment(Walker.Distance);
				// Only the first segment is removed per click, so the spline shrinks by at most
				// one segment each time.
				if (currentSegment != Spline[0])
				{
					// delete segments before the current segment
					Walker.Distance -= Spline[0].Length;
					Spline.Delete(Spline[0]);
				}
			}
		}
	}
}
