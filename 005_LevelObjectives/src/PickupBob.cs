/*
 * Bobs the object's local height along m_YAxisCurve over time since enable, and if m_YRotCurve is
 * set spins it about Y by that curve's value times 360 degrees; local x and z stay zero.
 */
using UnityEngine;

public class PickupBob : MonoBehaviour {

	// Public
	public AnimationCurve m_YAxisCurve;
	public AnimationCurve m_YRotCurve;
	
	// Private 
	private Vector3 position;
	private float timer;
	private Transform cachedTransform;
	
	private void Awake()
	{
		cachedTransform = transform;
	}
	
	public void OnEnable()
	{
		timer = 0.0f;
	}

	private void Update () {
	
		timer += Time.deltaTime;
		
		position.y = m_YAxisCurve.Evaluate(timer);

		cachedTransform.localPosition = position;

		if(m_YRotCurve != null)
		{
			cachedTransform.localRotation = Quaternion.Euler(0.0f, m_YRotCurve.Evaluate(timer) * 360.0f, 0.0f);
		}
	}
}
