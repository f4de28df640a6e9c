/*
 * Draws the balance value as a handle that moves along an arc, tints sprites by how far the value
 * is from centre, and shows a flashing warning on the side it leans toward. Two curves define the
 * arc's shape; _GetPositionForValue samples them to place the handle and to draw the editor gizmo.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class BalanceControlArc : BalanceControl
{
	[Header("Display")]
	[SerializeField]
	private Gradient m_BalanceColour;
	[SerializeField]
	private UISprite[] m_TintedSprites;
	[SerializeField]
	private Transform m_Handle;
	[SerializeField]
	private AnimationCurve m_HorizontalCurve;
	[SerializeField]
	private AnimationCurve m_VerticalCurve;
	[SerializeField]
	private Vector2 m_ArcSize;
	
	[Header("Warnings")]
	[SerializeField]
	private AnimationCurve m_WarningCurve;
	[SerializeField]
	private UIWidget m_LeftSideWarning;
	[SerializeField]
	private UIWidget m_RightSideWarning;
	[SerializeField]
	private TweenAlpha m_LeftSideFade;
	[SerializeField]
	private TweenAlpha m_RightSideFade;
	[SerializeField]
	private Vector2 m_FlashTimes;
	
	protected override void _RefreshDisplay(float value)
	{
		base._RefreshDisplay(value);
		
		// Uses |value|, so the start of the gradient means centred and its end means at either
		// edge.
		Color colour = (m_BalanceColour != null ? m_BalanceColour.Evaluate(Mathf.Abs(value)) : Color.white);
		
		for (int i = 0; i < m_TintedSprites.Length; ++i)
		{
			m_TintedSprites[i].color = colour;
		}
		
		// Maps -1..1 to 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
		m_Handle.localPosition = _GetPositionForValue((value * 0.5f) + 0.5f);
		
		_RefreshWarnings();
	}
	
	private void _RefreshWarnings()
	{
		// Reads the Value property instead of the argument; the base class always passes Value, so
		// the two match.
		float value = (Value + 1) * 0.5f;
		
		if (value > 0.5f)
		{
			if (m_LeftSideWarning.gameObject.activeInHierarchy)
			{
				m_LeftSideWarning.gameObject.SetActive(false);
			}
			
			if (!m_RightSideWarning.gameObject.activeInHierarchy)
			{
				m_RightSideWarning.gameObject.SetActive(true);
			}
			
			// The warning curve is sampled at the full 0-1 position, so it has to rise toward 1
			// for the right side and toward 0 for the left.
			m_RightSideWarning.alpha = m_WarningCurve.Evaluate(value);
			
			// The flash duration runs from m_FlashTimes.x at alpha 0 to m_FlashTimes.y at alpha 1.
			m_RightSideFade.duration = Mathf.Lerp(m_FlashTimes.x, m_FlashTimes.y, m_RightSideWarning.alpha);
		}
		else if (value < 0.5f)
		{
			if (m_RightSideWarning.gameObject.activeInHierarchy)
			{
				m_RightSideWarning.gameObject.SetActive(false);
			}
			
			if (!m_LeftSideWarning.gameObject.activeInHierarchy)
			{
				m_LeftSideWarning.gameObject.SetActive(true);
			}
			
			m_LeftSideWarning.alpha = m_WarningCurve.Evaluate(value);
			
			m_LeftSideFade.duration = Mathf.Lerp(m_FlashTimes.x, m_FlashTimes.y, m_LeftSideWarning.alpha);
		}
		else
		{
			// Only an exactly centred value (0.5) hides both warnings.
			if (m_LeftSideWarning.gameObject.activeInHierarchy)
			{
				m_LeftSideWarning.gameObject.SetActive(false);
			}
			
			if (m_RightSideWarning.gameObject.activeInHierarchy)
			{
				m_RightSideWarning.gameObject.SetActive(false);
			}
		}
	}
	
	private void OnDrawGizmos()
	{
		if (m_HorizontalCurve != null && m_VerticalCurve != null)
		{
			Color originalColour = Gizmos.color;
			
			Gizmos.color = Color.red;
			
			int segments = 100;
			float inverse = 1.0f / segments;
			
			Vector3 prev = _GetPositionForValue(0.0f);
			// Starting at 1 and stopping below 100 draws 99 line segments, from sample 0 to sample
			// 0.99.
			for (int i = 1; i < segments; ++i)
			{
				Vector3 next = _GetPositionForValue(inverse * i);
				
				Gizmos.DrawLine(transform.TransformPoint(prev), transform.TransformPoint(next));
				
				prev = next;
			}
			
			Gizmos.color = originalColour;
		}
	}
	
	private Vector3 _GetPositionForValue(float value)
	{
		// Curve outputs in 0-1 are centred on the transform. Example: m_ArcSize.x of 200 with a
		// curve output of 0.75 gives -100 + 150 = 50.
		return new Vector3(
			m_ArcSize.x * -0.5f + m_ArcSize.x * m_HorizontalCurve.Evaluate(value),
			m_ArcSize.y * -0.5f + m_ArcSize.y * m_VerticalCurve.Evaluate(value), 0.0f);
	}
}
