/*
 * Each frame, while the walker's spline is initialised, scales the object to the spline's
 * interpolated scale at the walker's position. It also colours the material from the spline's
 * first user value.
 */
using UnityEngine;

public class UserValues : MonoBehaviour {

	SplineWalker walker;

	Material material;

	// Use this for initialization
	void Start () {
		walker = GetComponent<SplineWalker> ();
		material = GetComponent<Renderer> ().material;
	}
	
	// Update is called once per frame
	void Update () {
		if (walker && walker.Spline.IsInitialized) {
			transform.localScale = walker.Spline.InterpolateScale (walker.TF);

			material.color = ToColor (walker.Spline.InterpolateUserValue (walker.TF, 0));
		}
	}

	/// <summary>
	/// Maps x, y and z to red, green and blue, with alpha left at 1.
	/// </summary>
	Color ToColor(Vector3 v) {
		return new Color (v.x, v.y, v.z);
	}
}
