// Stand-in for Curvy's CurvySplineEventHandler: the handler of CurvySplineBase.OnRefresh.
public delegate void CurvySplineEventHandler(CurvySplineBase sender);
