/*
 * Turns a glow to face the main camera each frame, then rolls it about local z by 50 degrees per
 * second since enable and scales it uniformly by a curve over that time. The camera transform is
 * looked up once and kept in a static shared by all instances.
 */
using UnityEngine;

public class PickupGlow : MonoBehaviour {


	public AnimationCurve m_ScaleCurve;

	static Transform cameraTransform = null;

	Transform cachedTransform;
	float timer;

	float zTimer;
	
	static Vector3 rot = Vector3.zero;

	void Start()
    {
		cachedTransform = transform;

		if(cameraTransform == null)
		{
            cameraTransform = CameraController.Instance.mainCameraTransform;
		}
	}
	
	void OnEnable()
	{
		timer = 0.0f;
		zTimer = 0.0f;
	}

	void Update() {
	
		if(cameraTransform != null)
		{
			cachedTransform.LookAt(cameraTransform.position);
		}

		rot = cachedTransform.localRotation.eulerAngles;
		zTimer += 50.0f * Time.deltaTime;
		rot.z = zTimer;
		cachedTransform.localRotation = Quaternion.Euler(rot);

		cachedTransform.localScale = (Vector3.one * m_ScaleCurve.Evaluate(timer));
		timer += Time.deltaTime;
	}
}
