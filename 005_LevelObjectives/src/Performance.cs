/*
 * Benchmark harness for spline operations. The TestPerformance coroutine marks a run, builds four
 * random open splines of 3, 11, 51 and 101 points, and runs groups of test methods. Each method is
 * repeated Runs times inside named Measure scopes, with a frame yielded between most steps. At the
 * end it destroys the splines and clears m_Running. SaveToCSV writes the static Results list to a
 * timestamped CSV under the data path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class Performance : MonoBehaviour
{
    /// <summary>
    /// Customize settings here.
    /// </summary>
    #region Settings
    private int m_SplineCachedFrequency = 20;

    /// <summary>
    /// This master flag gates both nested groups, so turning it off skips the nearest and
    /// interpolator tests whatever their own flags say.
    /// </summary>
    private bool m_SimpleTestMaster = true;
    private bool m_TestGetNearest = true;
    private bool m_TestInterpolatorMaster = true;
    #endregion

    #region Runtime
    public static string Prefix;

    /// <summary>
    /// Customize here.
    /// </summary>
    public static int Runs = 50000;

    public static List<PerformanceResult> Results = new List<PerformanceResult>();
    
    /// <summary>
    /// Holds the splines built for a run until CleanUpSplines destroys their game objects and
    /// empties the list.
    /// </summary>
    List<CurvySpline> m_SplinesToClean = new List<CurvySpline>();
    private int m_CurrentTest;
    private bool m_Running;
    private bool m_Ran;
    private CurvyInterpolation m_Interpolation;
    private Vector2 m_Length;

    private void CleanUpSplines()
    {
        foreach (var spline in m_SplinesToClean)
        {
            Destroy(spline.gameObject);
        }
        m_SplinesToClean.Clear();
    }
    #endregion

    IEnumerator TestPerformance()
    {
        m_Ran = true;

        yield return null;
        // Because CleanUpSplines empties this list at the end, every run rebuilds the splines.
        if (m_SplinesToClean.Count == 0)
        {
            // Here Measure names a disposable scope type built from a label, separate from the
            // Measure method that repeats an action.
            using (new Measure("SplineCreateTest"))
            {
                m_SplinesToClean.Add(CreateSpline(m_Interpolation, 3, m_SplineCachedFrequency));
                m_SplinesToClean.Add(CreateSpline(m_Interpolation, 11, m_SplineCachedFrequency));
                m_SplinesToClean.Add(CreateSpline(m_Interpolation, 51, m_SplineCachedFrequency));
                m_SplinesToClean.Add(CreateSpline(m_Interpolation, 101, m_SplineCachedFrequency));
            }
        }

        if (m_SimpleTestMaster)
        {

            using (new Measure("Optimized Transformation"))
            {
                // method group conversion
                Measure(OptimizedTransformation);
                // The yields inside the scope let a frame pass between variants, so one scope
                // spans several frames.
                yield return null;
                Measure(OldOptimizedTransformation);
                yield return null;
                Measure(NewOptimizedTransformation);
                yield return null;
                Measure(NewerOptimizedTransformation);
            }
            yield return null;

            if (m_TestGetNearest)
            {
                using (new Measure("Normal Nearest"))
                {
                    Measure(delegate { GetNearestPointOnStaticSpline3(m_Length, Space.Self); });
                    yield return null;
                    Measure(delegate { GetNearestPointOnStaticSpline11(m_Length, Space.Self); });
                    yield return null;
                    Measure(delegate { GetNearestPointOnStaticSpline101(m_Length, Space.Self); });
                    yield return null;
                    Measure(delegate { GetNearestPointOnStaticSpline101MinDistance1(m_Length); });
                }

            }
            yield return null;

            if (m_TestInterpolatorMaster)
            {
                using (new Measure("Nearest Interpolator"))
                {
                    //Float
                    Measure(NearestInterpolatorFloat);
                    yield return null;
                    // The cached variant runs three times back to back with no frame in between.
                    Measure(NearestInterpolatorFloatCached);
                    Measure(NearestInterpolatorFloatCached);
                    Measure(NearestInterpolatorFloatCached);
                }
            }
            yield return null;
        }

        CleanUpSplines();
        m_Running = false;
        yield break;
    }

    /// <summary>
    /// This overload only repeats the action; any timing comes from the enclosing Measure scope.
    /// </summary>
    void Measure(Action a)
    {
        for (int i = 0; i < Runs; ++i)
        {
            a();
        }
    }

    CurvySpline CreateSpline(CurvyInterpolation interpolation, int pointCount, int granularity)
    {
        CurvySpline spline = CurvySpline.Create();
        spline.Interpolation = interpolation;
        spline.Granularity = granularity;
        spline.Closed = false;
        spline.ShowGizmos = CurvySpline.GizmoVisibility.Never;
        spline.AutoEndTangents = true;
        for (int i = 0; i < pointCount; ++i)
        {
            // insideUnitCircle gives a Vector2, so points fall within radius 10 on the XY plane
            // with z at 0.
            spline.Add(null, false).Position = UnityEngine.Random.insideUnitCircle * 10;
        }
        // Refreshing once after all points are added builds the spline in one step before it is
        // returned.
        spline.RefreshImmediately();
        return spline;
    }

    void SaveToCSV()
    {
        // The name carries the time only to the minute, so two saves in the same minute write to
        // the same file.
        var filepath = Application.dataPath + "/performancetest_" + string.Format("{0:MMM-d-yy-HH-mm}", DateTime.Now) + ".csv";

        StringBuilder test;

        // The header row is just "Test, ". Each result row is its name, then each value after a
        // comma, then a trailing comma; for example, "A" with 1.5 and 2 gives "A,1.5,2,".
        test = new StringBuilder("Test, ");
        test.AppendLine();
        foreach (var perfResult in Results)
        {
            test.Append(perfResult.Name);
            foreach (var d in perfResult.Values)
            {
                double v = (double)d;
                test.Append(string.Format(",{0}", v));
            }
            test.AppendLine(",");
        }
        System.IO.File.WriteAllText(filepath, test.ToString());
        Debug.Log("Performance test results saved in " + filepath + ". Quit playmode, open csv file in excel and delete column A.");
    }
}
