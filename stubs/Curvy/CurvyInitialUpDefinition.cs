// Stand-in for Curvy's CurvyInitialUpDefinition: the first up vector of a Tangent-oriented spline.
public enum CurvyInitialUpDefinition
{
    ControlPoint,
    MinAxis
}
