/*
 * Keeps this object at a fixed distance from a target in local space, raised by a height offset
 * and turned to face the target.
 */
using UnityEngine;

public class FollowGameObject : MonoBehaviour {
	
	public Transform followGameObject;
	public float distance;
	public float height = 1f;
	
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 offset = new Vector3(0, height, 0);
		// The direction runs from the target to this object with the height removed; normalizing
		// it and scaling by distance keeps the object on a leash of fixed length.
		Vector3 dir = transform.localPosition - offset - followGameObject.localPosition;
		dir.Normalize();
		
		transform.localPosition = followGameObject.localPosition + dir*distance + offset;
		transform.localRotation = Quaternion.LookRotation(-dir);
	}
	
	public void SetInitialPositionAndOrientation ()
	{
		if(followGameObject != null)
		{
			transform.localRotation = followGameObject.localRotation;
			transform.localPosition = followGameObject.localPosition;
			// Starts the object distance units along the target's forward axis, raised by height.
			transform.localPosition += followGameObject.forward*distance + new Vector3(0, height, 0);
		}
	}
}
