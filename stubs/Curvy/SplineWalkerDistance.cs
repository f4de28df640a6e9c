// Stand-in for Curvy's sample SplineWalkerDistance: moves its transform along a spline by a distance in world units each frame.
using System;
using System.Collections;
using UnityEngine;

public class SplineWalkerDistance : MonoBehaviour
{
    public CurvySplineBase Spline;
    public CurvyClamping Clamping = CurvyClamping.Loop;
    public bool SetOrientation = true;
    public bool FastInterpolation;
    public float InitialDistance;
    /// <summary>World units per second.</summary>
    public float Speed;
    public int Dir = 1;

    [NonSerialized] float mDistance;

    /// <summary>The walker's distance from the spline's start.</summary>
    public float Distance
    {
        get { return mDistance; }
        set { mDistance = value; }
    }

    IEnumerator Start()
    {
        mDistance = InitialDistance;
        Dir = Dir >= 0 ? 1 : -1;
        if (Spline)
        {
            while (!Spline.IsInitialized)
            {
                yield return null;
            }
            Place();
        }
    }

    void Update()
    {
        if (!Spline || !Spline.IsInitialized)
        {
            return;
        }
        mDistance = CurvySplineBase.ClampValue(mDistance + Speed * Time.deltaTime * Dir, ref Dir, Clamping, Spline.Length);
        Place();
    }

    void Place()
    {
        float tf = Spline.DistanceToTF(mDistance);
        transform.position = FastInterpolation ? Spline.InterpolateFast(tf) : Spline.Interpolate(tf);
        if (SetOrientation)
        {
            transform.rotation = Spline.GetOrientationFast(tf);
        }
    }
}
