/*
 * Each LateUpdate, after the frame's Update calls, rotates this transform by m_XAngle degrees
 * about the world X axis through the point given to SetOffsetPos. It then moves the transform by
 * m_PosOffset, measured in its parent's space.
 */
using UnityEngine;

public class BoneRotation : MonoBehaviour {

	[SerializeField]
	public float m_XAngle;
	[SerializeField]
	public Vector3 m_PosOffset = Vector3.zero;

	Vector3 positionOffset;
	Transform parentTransform;

	void LateUpdate()
	{
		transform.RotateAround(positionOffset, new Vector3(1.0f,0.0f,0.0f),m_XAngle);
		if(!parentTransform){
			// The parent is cached the first time through and fetched again only if the cached one
			// is missing.
			parentTransform = transform.parent;
		}
		transform.Translate(m_PosOffset, parentTransform);
	}

	internal void SetOffsetPos (Vector3 _pos)
	{
		positionOffset = _pos;
	}
}
