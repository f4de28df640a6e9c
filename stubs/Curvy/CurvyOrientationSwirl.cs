// Stand-in for Curvy's CurvyOrientationSwirl: how SwirlTurns rolls the up vectors along a spline.
public enum CurvyOrientationSwirl
{
    None,
    Segment,
    AdaptiveSegment,
    Spline
}
