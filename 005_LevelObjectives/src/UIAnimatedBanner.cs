using System;
using UnityEngine;

/// <summary>
/// A banner that plays its show tweens, then, with EndState Exit, its exit tweens, and removes
/// itself. AnimationFinished fires when it has nothing left to play.
/// </summary>
public class UIAnimatedBanner : UIBanner
{
	public const string kShowGroup = "Show";
	public const string kExitGroup = "Exit";

	[SerializeField]
	TweenGroupController m_TweenController;

	ForceState m_EndState;

	public event Action AnimationFinished;

	public ForceState EndState
	{
		get
		{
			return m_EndState;
		}
		set
		{
			m_EndState = value;
		}
	}

	void Awake()
	{
		if (m_TweenController == null)
		{
			m_TweenController = GetComponent<TweenGroupController>();
		}
		if (m_TweenController != null)
		{
			m_TweenController.OnTweenGroupFinished += OnTweenGroupFinished;
		}
	}

	public override void PlayAnimation(BannerInitState initState)
	{
		base.PlayAnimation(initState);
		if (m_TweenController != null)
		{
			m_TweenController.Reset();
			m_TweenController.PlayTweenGroupForward(kShowGroup, true);
		}
		else
		{
			// Without tweens the show is over at once.
			OnShowFinished();
		}
	}

	void OnTweenGroupFinished(int playPosition, string groupName)
	{
		if (groupName == kShowGroup)
		{
			OnShowFinished();
		}
		else if (groupName == kExitGroup)
		{
			Finish();
		}
	}

	void OnShowFinished()
	{
		if (m_EndState == ForceState.Exit && m_TweenController != null)
		{
			m_TweenController.PlayTweenGroupForward(kExitGroup, true);
		}
		else
		{
			Finish();
		}
	}

	void Finish()
	{
		if (AnimationFinished != null)
		{
			AnimationFinished();
		}
		if (m_EndState == ForceState.Exit)
		{
			Destroy(gameObject);
		}
	}
}
