// Stand-in for Curvy's sample SplineWalkerCon: moves its transform along a spline in world units and carries on through the connections at its ends.
using System;
using System.Collections;
using UnityEngine;

public class SplineWalkerCon : MonoBehaviour
{
    /// <summary>The spline walked on; changes when the walker passes through a connection.</summary>
    public CurvySpline Spline;
    public CurvyClamping Clamping = CurvyClamping.Clamp;
    public bool SetOrientation = true;
    public bool FastInterpolation;
    public float InitialF;
    /// <summary>World units per second.</summary>
    public float Speed;
    public int Dir = 1;

    [NonSerialized] float mTF;

    public float TF
    {
        get { return mTF; }
        set { mTF = value; }
    }

    IEnumerator Start()
    {
        mTF = InitialF;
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
        float distance = Spline.TFToDistance(mTF) + Speed * Time.deltaTime * Dir;
        // Past an open end with a connection, the rest of the step goes on in the connected spline.
        for (int guard = 0; guard < 100 && !Spline.Closed && Spline.ControlPointCount > 0 && (distance < 0f || distance > Spline.Length); guard++)
        {
            bool forward = distance > Spline.Length;
            CurvySplineSegment end = forward ? Spline.ControlPoints[Spline.ControlPointCount - 1] : Spline.ControlPoints[0];
            int newDir;
            CurvySplineSegment next = end.GetFollowUp(Dir, out newDir);
            if (next == null || next.Spline == null)
            {
                break;
            }
            if (!next.Spline.IsInitialized)
            {
                next.Spline.RefreshImmediately();
            }
            float rest = forward ? distance - Spline.Length : -distance;
            Spline = next.Spline;
            Dir = newDir;
            distance = Spline.TFToDistance(next.LocalFToTF(0f)) + rest * Dir;
        }
        mTF = Spline.DistanceToTF(CurvySplineBase.ClampValue(distance, ref Dir, Clamping, Spline.Length));
        Place();
    }

    void Place()
    {
        transform.position = FastInterpolation ? Spline.InterpolateFast(mTF) : Spline.Interpolate(mTF);
        if (SetOrientation)
        {
            transform.rotation = Spline.GetOrientationFast(mTF);
        }
    }
}
