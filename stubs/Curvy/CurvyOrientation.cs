// Stand-in for Curvy's CurvyOrientation: where a spline's up vectors come from.
public enum CurvyOrientation
{
    None,
    Tangent,
    ControlPoints
}
