/*
 * Each frame, once the Target spline is initialised, moves TargetTransform to the point on that
 * spline nearest this object.
 */
using UnityEngine;

public class ClosestPoint : MonoBehaviour
{
    public CurvySplineBase Target;

    public Transform TargetTransform;

    private void Update()
    {
        if ((bool)Target && Target.IsInitialized && (bool)TargetTransform)
        {
            float nearestPointTF = Target.GetNearestPointTF(base.transform.position);
            TargetTransform.position = Target.Interpolate(nearestPointTF);
        }
    }
}
