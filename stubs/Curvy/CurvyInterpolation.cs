// Stand-in for Curvy's CurvyInterpolation: how a segment is shaped between its two control points.
public enum CurvyInterpolation
{
    Linear,
    CatmullRom,
    Bezier
}
