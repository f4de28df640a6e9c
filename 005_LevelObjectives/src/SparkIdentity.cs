/*
 * Keeps the object's world rotation at identity each LateUpdate, whatever its parent does.
 */
using UnityEngine;

public class SparkIdentity : MonoBehaviour {
	
	void LateUpdate () {
		transform.rotation = Quaternion.identity;
	}
}
