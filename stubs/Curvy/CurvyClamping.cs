// Stand-in for Curvy's CurvyClamping: what a move past either end of a spline does.
public enum CurvyClamping
{
    Clamp,
    Loop,
    PingPong
}
