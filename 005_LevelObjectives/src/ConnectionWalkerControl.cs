/*
 * Each frame, makes the walker loop on a closed spline and clamp at the ends of an open one.
 */
using UnityEngine;

public class ConnectionWalkerControl : MonoBehaviour
{
    public SplineWalkerCon Walker;

    private int _nextIndex;
    private int _prevIndex;

    void Update()
    {
        if (Walker && Walker.Spline)
        {
            Walker.Clamping = Walker.Spline.Closed ? CurvyClamping.Loop : CurvyClamping.Clamp;
        }
    }
}
