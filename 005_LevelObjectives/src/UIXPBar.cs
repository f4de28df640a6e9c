/*
 * Shows the player's XP level and points by driving an AnimatedValue from the XPManager's current
 * level. Start hooks the animator's callbacks and snaps the bar to the current points. Update
 * polls every frame and, when points, level or the next target change, retargets the animator with
 * animation. Each animated step rewrites the points label, and the settle callback stores the
 * cached values and the level label.
 */
using System;
using UnityEngine;

public class UIXPBar : MonoBehaviour
{
	[SerializeField]
	private UILabel m_XPLevelLabel;

	[SerializeField]
	private UILabel m_XPPointsLabel;

	[SerializeField]
	private AnimatedValue m_ValueAnimator;

	private int m_CurrentXPPoint;

	private int m_CurrentLevel;

	/// <summary>
	/// While true, Update skips polling, so XP changes wait until it is cleared.
	/// </summary>
	private bool animationBlocked;

	public bool AnimationBlocked
	{
		get
		{
			return animationBlocked;
		}
		set
		{
			animationBlocked = value;
		}
	}

	public void Start()
	{
		m_ValueAnimator.OnValueChanged = (Action<float, int>)Delegate.Combine(m_ValueAnimator.OnValueChanged, new Action<float, int>(SetWorkingValues));
		m_ValueAnimator.OnValueSettled = (Action<int>)Delegate.Combine(m_ValueAnimator.OnValueSettled, new Action<int>(HandleValueSettled));
		XPLevelModel currentXPLevel = SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel;
		XPLevelData nextLevelData = currentXPLevel.NextLevelData;
		// At the last level there is no next target, so the bar's top equals the current points
		// and the bar reads full.
		m_ValueAnimator.SetBarUpperValue((nextLevelData != null) ? nextLevelData.TargetPoints : currentXPLevel.XPPoints);
		m_ValueAnimator.SetTargetValue(currentXPLevel.XPPoints, true);
		m_CurrentXPPoint = currentXPLevel.XPPoints;
		m_CurrentLevel = currentXPLevel.XPLevel;
	}

	/// <summary>
	/// With no next level, the points label is hidden instead of showing a target.
	/// </summary>
	private void SetWorkingValues(float unused, int clampedValue)
	{
		XPLevelModel currentXPLevel = SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel;
		XPLevelData nextLevelData = currentXPLevel.NextLevelData;
		if (nextLevelData != null)
		{
			m_XPPointsLabel.text = string.Format("{0:n0}/{1:n0}", clampedValue, nextLevelData.TargetPoints);
		}
		else if (m_XPPointsLabel.gameObject.activeSelf)
		{
			m_XPPointsLabel.gameObject.SetActive(false);
		}
	}

	private void HandleValueSettled(int newValue)
	{
		XPLevelModel currentXPLevel = SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel;
		m_CurrentXPPoint = newValue;
		m_CurrentLevel = currentXPLevel.XPLevel;
		m_XPLevelLabel.text = m_CurrentLevel.ToString();
		SetWorkingValues(1f, newValue);
	}

	public void Update()
	{
		if (!AnimationBlocked)
		{
			XPLevelModel currentXPLevel = SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel;
			XPLevelData nextLevelData = currentXPLevel.NextLevelData;
			int num = ((nextLevelData != null) ? nextLevelData.TargetPoints : currentXPLevel.XPPoints);
			// Only a change in points, level or target restarts the animation, so a steady state
			// never retargets each frame.
			if (m_CurrentXPPoint != currentXPLevel.XPPoints || m_CurrentLevel != currentXPLevel.XPLevel || m_ValueAnimator.BarUpperValue != num)
			{
				m_CurrentXPPoint = currentXPLevel.XPPoints;
				m_CurrentLevel = currentXPLevel.XPLevel;
				m_ValueAnimator.SetBarUpperValue(num);
				m_ValueAnimator.SetTargetValue(currentXPLevel.XPPoints, false);
			}
		}
	}
}
