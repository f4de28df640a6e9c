using UnityEngine;

/// <summary>
/// A fill amount an animation can drive; it is applied to the sprite on this object every frame.
/// </summary>
[RequireComponent(typeof(UIBasicSprite))]
public class AnimatedFill : MonoBehaviour
{
	[Range(0f, 1f)]
	public float fillAmount = 1f;

	UIBasicSprite m_Sprite;

	void OnEnable()
	{
		m_Sprite = GetComponent<UIBasicSprite>();
		LateUpdate();
	}

	void LateUpdate()
	{
		m_Sprite.fillAmount = fillAmount;
	}
}
