/*
 * Compares FxMath fixed-point routines with Unity's float math whenever the execute flag is set in
 * the Inspector, and this also works in edit mode. Update builds a list of test actions, each with
 * a cycle count, and invokes every action that many times. On each call it adds up the absolute
 * gap between the float reference and the FxMath value. Each action chooses its own inputs, mostly
 * random, and its own tolerance, and any sample above that tolerance counts as a failure. Log then
 * prints one summary line per test with the failure count and the mean, min, max and total error.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test class for FxMath.
/// </summary>
[ExecuteInEditMode]
public class FxMathTest : MonoBehaviour
{
    /// <summary>
    /// Each test reports through out parameters: a label, the float reference in result, the FxMath
    /// value in expected, and the largest gap that still counts as a pass.
    /// </summary>
    public delegate void TestAction(out string name, out float result, out float expected, out float threshold);

    public struct TestInstance
    {
        public TestAction action;
        /// <summary>
        /// Update invokes the action this many times, and actions that use Random draw fresh inputs
        /// on every call.
        /// </summary>
        public int cycles;
    }

    /// <summary>
    /// Acts as a one-shot trigger: Update clears it before running, so ticking the box once runs
    /// the whole suite once.
    /// </summary>
    public bool execute;

    /// <summary>
    /// Bounds the inputs of most tests and is also the clamp applied to every reference result; it
    /// equals 2^19 − 1.
    /// </summary>
    private const float RawMax = 524287f;

    private void Start()
    {}

    /// <summary>
    /// Test for Float => Fx => Float conversion in range
    /// </summary>
    private void FloatToFixedInRange(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:f2fx";
        var value = Random.Range(-RawMax, RawMax);
        
        // The raw float is the reference, and the round trip through ToFixed and ToFloat is the
        // value checked against it.
        result = value;
        expected = FxMath.ToFloat(FxMath.ToFixed(value));
        threshold = 0.0002f;
    }

    /// <summary>
    /// Test for Float => Fx => Float conversion min
    /// </summary>
    private void FloatToFixedMin(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:f2fx:min";
        // The inputs are fixed edge values, so this test and the max test are run for one cycle
        // each.
        var value = -RawMax;
        
        result = value;
        expected = FxMath.ToFloat(FxMath.ToFixed(value));
        threshold = 0.0002f;
    }

    /// <summary>
    /// Test for Float => Fx => Float conversion max
    /// </summary>
    private void FloatToFixedMax(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:f2fx:max";
        var value = RawMax;
        
        result = value;
        expected = FxMath.ToFloat(FxMath.ToFixed(value));
        threshold = 0.0002f;
    }

    /// <summary>
    /// Test for div.
    /// </summary>
    private void Div(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:div";
        var n = Random.Range(-RawMax, RawMax);
        var d = Random.Range(-RawMax, RawMax);
        
        // A divisor near zero gives a quotient far beyond RawMax, for example 1000 / 0.001 =
        // 1,000,000, which Update clamps to 524287 before comparing.
        result = n / d;
        expected = FxMath.ToFloat(FxMath.Div(FxMath.ToFixed(n), FxMath.ToFixed(d)));
        threshold = 0.2f;
    }

    /// <summary>
    /// Test for mul.
    /// </summary>
    private void Mul(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:mul";
        
        // Each operand is bounded by sqrt(RawMax − 1) ≈ 724.07, so the product stays within
        // ±524286 and inside the clamp range.
        var max = Mathf.Sqrt(RawMax - 1);
        var a = Random.Range(-max, max);
        var b = Random.Range(-max, max);
        
        result = a * b;
        expected = FxMath.ToFloat(FxMath.Mul(FxMath.ToFixed(a), FxMath.ToFixed(b)));
        threshold = 0.2f;
    }

    /// <summary>
    /// Test for sqrt.
    /// </summary>
    private void Sqrt(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:sqrt";
        // Inputs are non-negative, and the int 0 converts to float, so the float overload of
        // Random.Range is chosen.
        var n = Random.Range(0, RawMax);
        
        result = Mathf.Sqrt(n);
        expected = FxMath.ToFloat(FxMath.Sqrt(FxMath.ToFixed(n)));
        threshold = 0.02f;
    }

    /// <summary>
    /// Test for sin.
    /// Note that since the range of fixed values is limited, the results are effectively limited.
    /// </summary>
    private void SinInRange2PI(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:sin:range2pi";
        // The angle spans ±3π, more than a full period on each side, so FxMath.Sin also receives
        // inputs outside [−π, π].
        var angle = Random.Range(-Mathf.PI * 3, Mathf.PI * 3);

        result = Mathf.Sin(angle);
        expected = FxMath.ToFloat(FxMath.Sin(FxMath.ToFixed(angle)));
        threshold = 0.15f;
    }

    /// <summary>
    /// Test for cos.
    /// Note that since the range of fixed values is limited, the results are effectively limited.
    /// </summary>
    private void CosInRange2PI(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:cos:range2pi";
        // Uses the same ±3π span and the same tolerance as the sine test.
        var angle = Random.Range(-Mathf.PI * 3, Mathf.PI * 3);

        result = Mathf.Cos(angle);
        expected = FxMath.ToFloat(FxMath.Cos(FxMath.ToFixed(angle)));
        threshold = 0.15f;
    }

    /// <summary>
    /// Test for asin.
    /// Note that since the range of fixed values is limited, the results are effectively limited.
    /// </summary>
    private void Asin(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:asin";
        // Asin is defined only on [−1, 1], so inputs are drawn from that interval.
        var value = Random.Range(-1f, 1f);

        result = Mathf.Asin(value);
        expected = FxMath.ToFloat(FxMath.Asin(FxMath.ToFixed(value)));
        threshold = 0.1f;
    }

    /// <summary>
    /// Test for atan.
    /// Note that since the range of fixed values is limited, the results are effectively limited.
    /// </summary>
    private void Atan(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:atan";
        var value = Random.Range(-1f, 1f);

        result = Mathf.Atan(value);
        expected = FxMath.ToFloat(FxMath.Atan(FxMath.ToFixed(value)));
        threshold = 0.1f;
    }

    /// <summary>
    /// Test for atan2.
    /// </summary>
    private void Atan2(out string name, out float result, out float expected, out float threshold)
    {
        name = "fxmath:atan2";
        var valueX = Random.Range(-RawMax, RawMax);
        var valueY = Random.Range(-RawMax, RawMax);

        result = Mathf.Atan2(valueY, valueX);
        // Both calls take y before x, in the same order as Mathf.Atan2.
        expected = FxMath.ToFloat(FxMath.Atan2(FxMath.ToFixed(valueY), FxMath.ToFixed(valueX)));
        threshold = 0.1f;
    }
    
    private void Update()
    {
        if (execute)
        {
            execute = false;
            
            List<TestInstance> tests = new List<TestInstance>
            {
                new TestInstance { action = FloatToFixedInRange, cycles = 1000 },
                new TestInstance { action = FloatToFixedMin, cycles = 1 },
                new TestInstance { action = FloatToFixedMax, cycles = 1 },
                new TestInstance { action = Mul, cycles = 1000 },
                new TestInstance { action = Div, cycles = 1000 },
                new TestInstance { action = Sqrt, cycles = 1000 },
                new TestInstance { action = SinInRange2PI, cycles = 1000 },
                new TestInstance { action = CosInRange2PI, cycles = 1000 },
            
                new TestInstance { action = Asin, cycles = 1000 },
                new TestInstance { action = Atan, cycles = 1000 },
                new TestInstance { action = Atan2, cycles = 1000 }
            };

            // Tests run in list order, and each test starts with fresh counters.
            for (var i = 0; i < tests.Count; ++i)
            {
                var cycle = 0;
                var errored = 0;
                var totalDiff = 0f;
                // Min starts at float.MaxValue and max at float.MinValue, the most negative float,
                // so the first non-negative error replaces both.
                var minDiff = float.MaxValue;
                var maxDiff = float.MinValue;
                // Every action call overwrites this, so the name that gets logged is the one from
                // the last cycle.
                string name = "";
                
                // The post-increment compares before adding, so the body runs exactly cycles
                // times.
                while (cycle++ < tests[i].cycles)
                {
                    float result;
                    float expected;
                    float threshold;
                
                    TestInstance test = tests[i];
                    test.action.Invoke(out name, out result, out expected, out threshold);
                    // Only the reference is clamped; the fixed-point value is compared exactly as
                    // FxMath returns it.
                    result = Mathf.Clamp(result, -RawMax, RawMax);

                    var error = Mathf.Abs(expected - result);
                    // The threshold comes from each call, so every test keeps its own tolerance; a
                    // failing sample is counted but still adds to the totals.
                    if (error > threshold)
                    {
                        errored++;
                    }
                    
                    totalDiff += error;
                    minDiff = Mathf.Min(minDiff, error);
                    maxDiff = Mathf.Max(maxDiff, error);
                }
                
                Log(name, errored, tests[i].cycles, totalDiff, minDiff, maxDiff);
            }
        }
    }
    
    private void Log(string name, int errored, int cycles, float totalError, float minError, float maxError)
    {
        // Mean error is the total divided by cycles; for the one-cycle tests, min, max and total
        // are equal and diff is 0.
        Debug.Log(
            (errored == 0 ? "[OK]: " : "[ERR]: ") +
            "[" + name + "]: Errored at <" + errored + "|" + cycles + "> times, avg error = " + 
            totalError/cycles + ";" + "\n" +
            "min: " + minError + ", max: " + maxError + ", diff: " + (maxError - minError) + "; total: " + totalError);
    }
}
