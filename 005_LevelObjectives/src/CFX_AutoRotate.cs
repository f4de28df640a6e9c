using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour {
	public Vector3 rotation;
	public Space space = Space.World;

	// Update is called once per frame
	void Update () {
		// Degrees per second; the space defaults to world.
		transform.Rotate(rotation * Time.deltaTime, space);
	}
}
