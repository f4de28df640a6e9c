/*
 * Each LateUpdate, points this object's forward axis along the line from the main game camera to
 * it, with chosen axes optionally flattened.
 */
using UnityEngine;

public class LookAtGameCamera : MonoBehaviour
{
    Transform _transform;

    [SerializeField]
    bool m_RotateX=true;

    [SerializeField]
    bool m_RotateY = true;

    [SerializeField]
    bool m_RotateZ = true;

	private void Awake()
	{
		_transform = transform;
	}

	private void LateUpdate()
	{
		var direction = _transform.position - SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform.position;
		// Zeroing a disabled component flattens the direction, e.g. clearing Y ignores height so
		// the object stays upright.
		direction = new Vector3(m_RotateX?direction.x:0, m_RotateY ? direction.y : 0, m_RotateZ ? direction.z : 0);
		_transform.rotation = Quaternion.LookRotation(direction);
	}
}
