/*
 * Makes a letter pickup face away from the camera and bob and sway. Each frame the root is turned,
 * while its first child gets a vertical offset and a roll driven by curves. Awake caches the
 * transforms and the two labels, Start shares one camera transform across all pickups, and
 * ApplyLetter writes the same character to both labels.
 */
using UnityEngine;

public class LetterPickupBounce : MonoBehaviour
{
	public AnimationCurve m_YBounce;

	public AnimationCurve m_ZRotate;

	private Transform m_transform;

	private Transform m_child0Transform;

	private static Transform s_cameraTransform;

	private float m_bounceAnimTime;

	private UILabel m_letterLabel;

	private UILabel m_letterLabelOutline;

	public float m_YBounceScale = 0.2f;

	public float m_ZRotateScale = 5f;

	static LetterPickupBounce()
	{
	}

	private void Start()
	{
		// The camera transform is static, so only the first pickup to start looks it up; later
		// pickups reuse it.
		if (s_cameraTransform == null)
		{
			s_cameraTransform = SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform;
		}
	}

	private void Awake()
	{
		m_transform = base.transform;
		m_child0Transform = base.transform.GetChild(0);
		Transform transform = Transform_FindInChildren.FindInChildren(m_transform, "LetterLabel");
		m_letterLabel = transform.gameObject.GetComponent<UILabel>();
		transform = Transform_FindInChildren.FindInChildren(m_transform, "LetterLabelOutline");
		m_letterLabelOutline = transform.gameObject.GetComponent<UILabel>();
	}

	private void OnEnable()
	{
		// Restarting at zero replays both curves from their beginning each time the pickup is
		// enabled.
		m_bounceAnimTime = 0f;
	}

	private void Update()
	{
		if (s_cameraTransform != null)
		{
			// LookRotation of position minus camera points the forward axis along the line from
			// the camera through the pickup.
			m_transform.rotation = Quaternion.LookRotation(m_transform.position - s_cameraTransform.position);
			float z = m_ZRotate.Evaluate(m_bounceAnimTime) * m_ZRotateScale;
			m_child0Transform.localRotation = Quaternion.Euler(0f, 0f, z);
			// Only local y changes. With the default scale 0.2, a curve value of 1 lifts the child
			// 0.2 units, just as a roll curve value of 1 gives 5 degrees.
			float y = m_YBounce.Evaluate(m_bounceAnimTime) * m_YBounceScale;
			m_child0Transform.localPosition = new Vector3(m_child0Transform.localPosition.x, y, m_child0Transform.localPosition.z);
			m_bounceAnimTime += Time.deltaTime;
		}
	}

	internal void ApplyLetter(char letter)
	{
		m_letterLabel.text = letter.ToString();
		m_letterLabelOutline.text = letter.ToString();
	}
}
