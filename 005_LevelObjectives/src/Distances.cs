/*
 * Spreads Amount copies of a cube template evenly along a spline and moves them along it every
 * frame, wrapping at the end. Start waits for the spline to initialise before building the copies,
 * and Update does nothing until they exist.
 */
using UnityEngine;
using System.Collections;

public class Distances : MonoBehaviour
{
    public int Amount = 10;
    public CurvySpline Spline;
    public Transform Cube; // Cube template
    public float Speed = 1f;

    private Transform[] _cubes;
    private float[] _distance;
    private int[] _direction;

    /// <summary>
    /// Start runs as a coroutine: it stops at once if the spline or template is missing, and
    /// otherwise yields one frame at a time until the spline is initialised.
    /// </summary>
    IEnumerator Start() // Delayed init as this is isn't garanteed/defined in Awake of components...
    {
        if (!Spline || !Cube)
            yield break;
        while (!Spline.IsInitialized)
            yield return null;

        // Init Arrays
        _cubes = new Transform[Amount];
        _distance = new float[Amount];
        _direction = new int[Amount];

        // Very first One
        _cubes[0] = Cube;
        _distance[0] = 0;
        _direction[0] = Speed >= 0 ? 1 : -1;
        // Gap between cubes; for example, a spline length of 50 with Amount 10 gives 5 units apart
        // and a cube scale of 3.5.
        var secdist = Spline.Length / Amount;

        Cube.localScale = new Vector3(secdist * 0.7f, secdist * 0.7f, secdist * 0.7f);
        Cube.position = Spline.InterpolateByDistance(0);

        // Create, Init clones 
        for (int i = 1; i < Amount; i++)
        {
            // Converts the distance to the spline's TF value, which Interpolate,
            // GetOrientationFast and MoveBy take.
            _distance[i] = Spline.DistanceToTF(i * secdist);
            _cubes[i] = CreateCube();
            _cubes[i].position = Spline.Interpolate(_distance[i]);
            _cubes[i].rotation = Spline.GetOrientationFast(_distance[i]);
            _direction[i] = Speed >= 0 ? 1 : -1;
        }

        // The sign is now held in _direction, so Speed is kept as a magnitude only.
        Speed = Mathf.Abs(Speed);
    }

    void Update()
    {
        if (_cubes == null || !Spline.IsInitialized)
            return;

        for (int j = 0; j < _cubes.Length; j++)
        {
            // MoveBy updates each cube's TF and direction by ref; Loop clamping wraps past the end
            // back to the start.
            _cubes[j].position = Spline.MoveBy(ref _distance[j], ref _direction[j], Speed * Time.deltaTime, CurvyClamping.Loop);
            _cubes[j].rotation = Spline.GetOrientationFast(_distance[j]); // rotate cube along tangent
        }
    }

    Transform CreateCube()
    {
        return Instantiate(Cube);
    }
}
