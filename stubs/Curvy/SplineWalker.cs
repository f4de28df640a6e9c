// Stand-in for Curvy's sample SplineWalker: moves its transform along a spline by TF, or by world units, each frame.
using System;
using System.Collections;
using UnityEngine;

public class SplineWalker : MonoBehaviour
{
    public CurvySplineBase Spline;
    public CurvyClamping Clamping = CurvyClamping.Loop;
    public bool SetOrientation = true;
    public bool FastInterpolation;
    /// <summary>When set, Speed is in world units per second, else in TF per second.</summary>
    public bool MoveByWorldUnits;
    public float InitialF;
    public float Speed;
    public int Dir = 1;

    [NonSerialized] float mTF;

    /// <summary>The walker's position on the spline.</summary>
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
            Place(FastInterpolation ? Spline.InterpolateFast(mTF) : Spline.Interpolate(mTF));
        }
    }

    void Update()
    {
        if (!Spline || !Spline.IsInitialized)
        {
            return;
        }
        float step = Speed * Time.deltaTime;
        Vector3 position;
        if (MoveByWorldUnits)
        {
            position = FastInterpolation ? Spline.MoveByFast(ref mTF, ref Dir, step, Clamping) : Spline.MoveBy(ref mTF, ref Dir, step, Clamping);
        }
        else
        {
            position = FastInterpolation ? Spline.MoveFast(ref mTF, ref Dir, step, Clamping) : Spline.Move(ref mTF, ref Dir, step, Clamping);
        }
        Place(position);
    }

    void Place(Vector3 position)
    {
        transform.position = position;
        if (SetOrientation)
        {
            transform.rotation = Spline.GetOrientationFast(mTF);
        }
    }
}
