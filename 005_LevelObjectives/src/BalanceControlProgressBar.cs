/*
 * Shows the balance as a progress bar: empty at -1, half full when centred, full at 1. It also
 * lights the warning on the side the value leans toward, with alpha and flash speed taken from the
 * warning curve.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class BalanceControlProgressBar : BalanceControl
{
	[Header("~ Display ~")]
	[SerializeField]
	private UIProgressBar m_Display;
	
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
		m_Display.value = value * 0.5f + 0.5f;
		
		// The base class always passes Value, so this equals the argument mapped to 0-1.
		float displayValue = (Value + 1) * 0.5f;
		
		if (displayValue > 0.5f)
		{
			if (m_LeftSideWarning.gameObject.activeInHierarchy)
			{
				m_LeftSideWarning.gameObject.SetActive(false);
			}
			
			if (!m_RightSideWarning.gameObject.activeInHierarchy)
			{
				m_RightSideWarning.gameObject.SetActive(true);
			}
			
			// The curve is sampled at the full 0-1 position, so values near 1 drive the right
			// warning.
			m_RightSideWarning.alpha = m_WarningCurve.Evaluate(displayValue);
			
			// The flash duration is interpolated between the two flash times by the warning's
			// alpha.
			m_RightSideFade.duration = Mathf.Lerp(m_FlashTimes.x, m_FlashTimes.y, m_RightSideWarning.alpha);
		}
		else if (displayValue < 0.5f)
		{
			if (m_RightSideWarning.gameObject.activeInHierarchy)
			{
				m_RightSideWarning.gameObject.SetActive(false);
			}
			
			if (!m_LeftSideWarning.gameObject.activeInHierarchy)
			{
				m_LeftSideWarning.gameObject.SetActive(true);
			}
			
			m_LeftSideWarning.alpha = m_WarningCurve.Evaluate(displayValue);
			
			m_LeftSideFade.duration = Mathf.Lerp(m_FlashTimes.x, m_FlashTimes.y, m_LeftSideWarning.alpha);
		}
		else
		{
			// A value of exactly 0.5 hides both warnings.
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
}
