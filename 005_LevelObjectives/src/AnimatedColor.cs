using UnityEngine;

/// <summary>
/// A colour an animation can drive; it is applied to the widget on this object every frame.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	UIWidget m_Widget;

	void OnEnable()
	{
		m_Widget = GetComponent<UIWidget>();
		LateUpdate();
	}

	void LateUpdate()
	{
		m_Widget.color = color;
	}
}
