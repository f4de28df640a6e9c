using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends the CurvySplines class with some useful extension methods
/// </summary>
public static class CurvySpline_FindAllConnected
{
    /// <summary>
    /// Returns a list of all connected splines of a certain type. The origin spline is also checked.
    /// </summary>
    /// <typeparam name="TSpline">The type of spline to choose</typeparam>
    /// <returns>All connected splines and the origin spline</returns>
    public static List<TSpline> FindAllConnectedSplinesOfType<TSpline>(this CurvySpline spline) where TSpline : CurvySpline
    {
        // Create an empty list at this level. As we recurse through all the connected splines the list is checked
        // for splines already added, thus preventing infinite loops.
        List<TSpline> result = new List<TSpline>();
        // Populate that list with the spline and all the connected splines
        FindAllConnectedSplinesOfType(spline, ref result);
        // Return the list back to the caller
        return result;
    }

    /// <summary>
    /// Populates a given list with all connected splines of a certain type. The origin spline is also checked.
    /// </summary>
    /// <typeparam name="TSpline">The type of spline to choose</typeparam>
    /// <param name="spline">The spline to operate on</param>
    /// <param name="result">The list receiving all connected splines and the origin spline</param>
    public static void FindAllConnectedSplinesOfType<TSpline>(
        this CurvySpline spline, ref List<TSpline> result) where TSpline : CurvySpline
    {
        // Check if this object is of the desired spline type and add to the list,
        // this ensures a single recursive loop does not add the spline multiple times
        if (spline is TSpline)
        {
            // This prevents infinite loops when things are connected back to themselves.
            if (result.Contains((TSpline)spline))
                return;
            // Add to the list
            result.Add((TSpline)spline);
        }
        // Make sure the spline actually has data available
        if (!spline.IsInitialized)
            spline.RefreshImmediately();
        // Loop trough all the control points of this spline
        foreach (CurvySplineSegment controlPoint in spline.ControlPoints)
        {
            // Get the first connected object
            CurvySplineSegment nextConnection = null;
            // Check if the control point has an outgoing connection
            if (controlPoint.Connection != null)
                // If so return the other side as our next object
                nextConnection = controlPoint.Connection.GetCounterpart(controlPoint);

            // Loop through the ConnectedBy dictionary, this way we don't have to use ConnectedGroup which is not cached
            for (int index = -1; ;)
            {
                // Check to see if this next object is a spline of desired type
                if (nextConnection != null && nextConnection.Spline is TSpline)
                {
                    // Recursivley call this method to keep the spline loop going and allow all points to continue to be checked
                    TSpline connectedSpline = (TSpline)nextConnection.Spline;
                    // Check to see if this spline has been looped our yet
                    if (!result.Contains(connectedSpline))
                    {
                        // Only TSpline splines are recursed into, and each one adds itself to
                        // result on entry, so every spline is visited at most once and cycles end.
                        // A non-TSpline origin is searched but never listed. The first pass of
                        // this loop (index -1) follows the outgoing Connection; later passes walk
                        // ConnectedBy in order.
                        FindAllConnectedSplinesOfType(connectedSpline, ref result);
                    }
                }
                // Get the next connected group of CurvySplineSegments through the ConnectedBy dictionary
                if (++index < controlPoint.ConnectedBy.Count)
                    nextConnection = controlPoint.ConnectedBy[index];
                else
                    break;
            }
        }
    }
    /// <summary>
    /// Populates a given list with all connected splines of a certain type. The origin spline is also checked.
    /// </summary>
    /// <typeparam name="TSpline">The type of spline to choose</typeparam>
    /// <param name="spline">The spline to operate on</param>
    /// <param name="result">The list receiving all connected splines and the origin spline</param>
    /// <param name="controlPoints">Control points at which the search stops</param>
    public static void FindAllConnectedSplinesOfType<TSpline>(
        this CurvySpline spline, ref List<TSpline> result, CurvySplineSegment[] controlPoints) where TSpline : CurvySpline
    {
        // Check if this object is of the desired spline type and add to the list,
        // this ensures a single recursive loop does not add the spline multiple times
        if (spline is TSpline)
        {
            // This prevents infinite loops when things are connected back to themselves.
            if (result.Contains((TSpline)spline))
                return;
            // Add to the list
            result.Add((TSpline)spline);
        }
        // Make sure the spline actually has data available
        if (!spline.IsInitialized)
            spline.RefreshImmediately();
        // Loop trough all the control points of this spline
        foreach (CurvySplineSegment controlPoint in spline.ControlPoints)
        {
            //Stop if this segment is in the list
            foreach (CurvySplineSegment segment in controlPoints)
            {
                // controlPoints must not be null, because it is scanned for every control point.
                // An empty array never stops the search, which then matches the two-argument
                // overload.
                if (segment == controlPoint)
                {
                    // This returns rather than breaks. Reaching a stop point ends the scan of this
                    // whole spline, so its connections and all later points in this spline are
                    // never followed. Splines already added stay in result, and calling frames
                    // carry on with their own loops.
                    return;
                }
            }

            // Get the first connected object
            CurvySplineSegment nextConnection = null;
            // Check if the control point has an outgoing connection
            if (controlPoint.Connection != null)
                // If so return the other side as our next object
                nextConnection = controlPoint.Connection.GetCounterpart(controlPoint);

            // Loop through the ConnectedBy dictionary, this way we don't have to use ConnectedGroup which is not cached
            for (int index = -1; ;)
            {
                // Check to see if this next object is a spline of desired type
                if (nextConnection != null && nextConnection.Spline is TSpline)
                {
                        // Recursivley call this method to keep the spline loop going and allow all points to continue to be checked
                        TSpline connectedSpline = (TSpline)nextConnection.Spline;
                        // There is no Contains check before this call. The callee's check on entry
                        // returns at once for a spline already in result, so the outcome is the
                        // same at the cost of one call.
                        FindAllConnectedSplinesOfType(connectedSpline, ref result, controlPoints);
                }
                // Get the next connected group of CurvySplineSegments through the ConnectedBy dictionary
                if (++index < controlPoint.ConnectedBy.Count)
                    nextConnection = controlPoint.ConnectedBy[index];
                else
                    break;
            }
        }
    }
}
