/*
 * Inspector attribute holding a curve colour (green by default) and a range rect.
 */
using UnityEngine;

public class IntegerAnimCurveAttribute : PropertyAttribute
{
    public Color curveColor;
    public Rect ranges;

    public IntegerAnimCurveAttribute( float r, float g, float b )
    {
        curveColor = new Color( r, g, b );
        ranges = new Rect( );
    }

    public IntegerAnimCurveAttribute( float w, float h, float x, float y )
    {
        curveColor = new Color( 0, 1, 0 );
        // w..h sets the horizontal span and x..y the vertical, so (0,10,0,5) gives a 10 by 5 rect
        // at the origin.
        ranges = new Rect( w, x, h - w, y - x );
    }

    public IntegerAnimCurveAttribute( float r, float g, float b, float w, float h, float x, float y )
    {
        curveColor = new Color( r, g, b );
        ranges = new Rect( w, x, h - w, y - x );
    }
}
