using UnityEngine;

public class CurvyUtilityExt
{
    public enum BankSource
    {
        /// <summary>
        /// Direction to and from the neighbouring control points' positions, as straight chords.
        /// </summary>
        ControlPointPositions,
        /// <summary>
        /// Tangents at the midpoint (t = 0.5) of this point's segment and of the previous point's
        /// segment.
        /// </summary>
        HalfwayTangents
    };


    /// <summary>
    /// Returns a the bank (or roll) angle of a control point, defined by its neighbour CPs' positions (ControlPointPositions) or half-time tangents (HalfwayTangents).
    /// </summary>
    /// <param name="cp">The control point to calculate the bank angle at.</param>
    /// <param name="source">The source used to calculate the tilt angle.</param>
    /// <param name="planeNormal">A plane normal along which the returned angle is calculated.</param>
    /// <returns>The bank (or roll) angle of the control point.</returns>
    public static float GetBank(CurvySplineSegment cp, BankSource source, Vector3 planeNormal)
    {
        // Get the next control point
        CurvySplineSegment next = cp.NextControlPoint;

        // Get the previous control point
        CurvySplineSegment prev = cp.PreviousControlPoint;

        Vector3 tangentNext = cp.GetTangent(0f);
        // A missing neighbour falls back to the tangent at the point itself. With neither
        // neighbour, both vectors are equal and the bank is 0.
        Vector3 tangentPrev = tangentNext;

        // Bezier looped
        if (next == null && cp.ConnectionAny != null)
        {
            // At an open end, the missing neighbour is borrowed from the spline on the other side
            // of the connection. Because of the else, only one side is borrowed when both are
            // missing.
            next = cp.ConnectionAny.GetCounterpart(cp).NextControlPoint;
        }
        // Bezier looped
        else if (prev == null && cp.ConnectionAny != null)
        {
            prev = cp.ConnectionAny.GetCounterpart(cp).PreviousControlPoint;
        }

        // Add bank
        if (next)
        {
            if (source == BankSource.ControlPointPositions)
                tangentNext = next.transform.position - cp.transform.position;
            else
                tangentNext = cp.GetTangent(0.5f);
        }

        if (prev)
        {
            if (source == BankSource.ControlPointPositions)
                tangentPrev = cp.transform.position - prev.transform.position;
            else
                tangentPrev = prev.GetTangent(0.5f);
        }

        // Project to plane normal
        tangentNext -= Vector3.Dot(tangentNext, planeNormal) * planeNormal;
        // This is a true projection onto the plane only if planeNormal has unit length. The angle
        // then measures turning within that plane alone.
        tangentPrev -= Vector3.Dot(tangentPrev, planeNormal) * planeNormal;

        // Return up vector bank of control object
        return Vector3Utilities.SignedAngle(tangentNext, tangentPrev, planeNormal);
    }


    /// <summary>
    /// Sets the bank (or roll) angle of all control points in a whole spline.
    /// </summary>
    /// <param name="spline">The curvy spline to set the bank angle for.</param>
    /// <param name="source">The method used to determine the target bank angle.</param>
    /// <param name="planeNormal">A plane normal vector along which the control points are transformed.</param>
    /// <param name="influence">The influence of the bank angles. 1 = 100% influence, which means the bank angles of all control points are directly set to the ones in the spline. 0 = 0% influence, which means no change is made at all.</param>
    public static void SetBank(CurvySpline spline, BankSource source, Vector3 planeNormal, float influence)
    {
        // Check up vector of the spline's transform
        if (spline.Orientation != CurvyOrientation.ControlPoints)
        {
            // This is only a warning. The rotations below are still written.
            Debug.LogWarning("Control point positions can only be applied to splines with Orientation set to 'ControlPoint'", spline);
        }

        // Iterate all control points
        for (int i = 0; i < spline.ControlPointCount; i++)
        {
            var cp = spline.ControlPoints[i];

            // Determine and set orientation
            float bank = GetBank(cp, source, planeNormal);

            // Set new if influence is met
            Quaternion bankRotation = Quaternion.Slerp(Quaternion.identity, Quaternion.Euler(0f, 0f, bank), influence);

            // The point faces along its tangent with the spline's up as up, then rolls about its
            // forward axis. Slerp clamps influence to [0, 1], so a bank of 30 with influence 0.5
            // gives a 15 degree roll.
            cp.transform.rotation = Quaternion.LookRotation(cp.GetTangent(0f), spline.transform.up) * bankRotation;
        }
    }
}
