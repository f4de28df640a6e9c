/*
 * Builds a Curvy spline from a mesh's triangles by collecting their vertex positions in order,
 * dropping repeats, and turning each position into a control point aimed at the next one.
 * OrientSplineCPsInDirection applies the same aiming rule to the control points of an existing
 * spline.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateSplineFromTriStrip
{
    public static void Create( CurvySpline newSpline, Mesh src, Transform xform = null, int startidx = 0, int ignoreNdx = 0, 
                                bool reverseDuplicateRemoval = false, bool reversePath = false )
    {
        newSpline.Clear();

        var positions = new List<Vector3>();

        int triCount = src.triangles.Length / 3;

        for ( int i = 0; i < triCount; i++ )
        {
            // reversing path removal direction
            int revRemMod = reverseDuplicateRemoval ? 1 : -1;

            int tempItterIdx = startidx;
            for ( int j = 0; j < 3; j++ )
            {
                // The corner numbered ignoreNdx is skipped in every triangle, so with the default
                // of 0 only corners 1 and 2 are read.
                if ( tempItterIdx != ignoreNdx )
                {
                    int vertIdx = src.triangles[( i * 3 ) + tempItterIdx];

                    Vector3 tempPos = src.vertices[vertIdx];

                    if ( xform != null )
                    {
                        tempPos = xform.TransformPoint( tempPos );
                    }

                    // Uses exact Vector3 equality, so a shared vertex is kept only at its first
                    // occurrence, and that first occurrence fixes the order of the points.
                    if ( !positions.Contains( tempPos ) )
                    {
                        positions.Add( tempPos );
                    }
                }

                // Incrementing or decrementing by 1 to match a CCW or CW vert path.
                tempItterIdx = (int)Mathf.Repeat( (float)( tempItterIdx + revRemMod ), 3f );
            }
        }

        if(reversePath )
        {
            positions.Reverse();
        }

        CurvySplineSegment prev = null;
        CurvySplineSegment tempSplineSegment;
        for ( int i = 0; i < positions.Count; i++ )
        {
            tempSplineSegment = newSpline.Add( prev, false );
            tempSplineSegment.Position = positions[i];

            Vector3 tempDir = Vector3.forward;

            // Each point faces the next one, and the last point faces away from its predecessor; a
            // lone point keeps Vector3.forward.
            if ( i < positions.Count - 1 )
            {
                tempDir = positions[i + 1] - positions[i];
            }
            else if ( positions.Count > 1 )
            {
                tempDir = positions[i] - positions[i - 1];
            }

            tempSplineSegment.transform.rotation = Quaternion.LookRotation( tempDir, Vector3.up );
            prev = tempSplineSegment;
        }

        newSpline.Granularity = 4;

        newSpline.Refresh();
    }

    /// <summary>
    /// 
    /// In Photoshop, Width represented x axis, Height represented Z axis.
    /// This converts the spline into the same orientations as the textures, and in doing so sets the spline to face the correct direction,
    /// in which walkonspline should walk.
    /// 
    /// </summary>
    /// <param name="spline"></param>
    public static void OrientSplineCPsInDirection( CurvySpline spline )
    {
        for(int i = 0;i < spline.ControlPoints.Count;i++)
        {
            CurvySplineSegment tempSSegment = spline.ControlPoints[i];
            Vector3 tempDir = Vector3.forward;

            if ( i < spline.ControlPointCount - 1 )
            {
                tempDir = spline.ControlPoints[i+1].Position - tempSSegment.Position;
            }
            else if ( spline.ControlPointCount > 1 )
            {
                tempDir = tempSSegment.Position - spline.ControlPoints[i-1].Position;
            }

            tempSSegment.transform.rotation = Quaternion.LookRotation( tempDir, Vector3.up );
        }
    }
}
