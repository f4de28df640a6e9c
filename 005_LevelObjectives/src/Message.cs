using System;
using UnityEngine;

/// <summary>
/// The message popup: a title and a body, with either one tick button or Yes and No. It shows over
/// the current screen. A button hides the popup first and then runs the callback given for it, so
/// a callback may show another message.
/// </summary>
public class Message : UISingletonScreen<Message>
{
	[SerializeField]
	private UILabel m_TitleLabel;

	[SerializeField]
	private UILabel m_BodyLabel;

	[SerializeField]
	private UIButton m_TickButton;

	[SerializeField]
	private UILabel m_TickButtonLabel;

	[SerializeField]
	private UIButton m_YesButton;

	[SerializeField]
	private UIButton m_NoButton;

	private Action m_OnTick;
	private Action m_OnBack;
	private Action m_OnYes;
	private Action m_OnNo;
	private bool m_IsYesNo;
	private bool m_BackButtonCloses;

	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}

	public override void Awake()
	{
		base.Awake();
		// A message always leaves the screen beneath it in place.
		m_Popup = true;

		if (m_TickButton != null)
		{
			EventDelegate.Add(m_TickButton.onClick, OnTickPressed);
		}
		if (m_YesButton != null)
		{
			EventDelegate.Add(m_YesButton.onClick, OnYesPressed);
		}
		if (m_NoButton != null)
		{
			EventDelegate.Add(m_NoButton.onClick, OnNoPressed);
		}
	}

	/// <summary>
	/// A message with a tick button. onOk runs when the tick is pressed; onBack runs when the back
	/// button closes the message, which it does only while backButtonCloses is set.
	/// </summary>
	public void DisplaySimpleMessage(string title, string body, Action onOk = null, Action onBack = null, bool backButtonCloses = true)
	{
		DisplaySimpleLabelButtonMessage(title, body, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Okay), onOk, onBack, backButtonCloses);
	}

	/// <summary>
	/// As DisplaySimpleMessage, with the tick button showing buttonText.
	/// </summary>
	public void DisplaySimpleLabelButtonMessage(string title, string body, string buttonText, Action onOk, Action onBack, bool backButtonCloses)
	{
		ClearCallbacks();
		m_IsYesNo = false;
		m_OnTick = onOk;
		m_OnBack = onBack;
		m_BackButtonCloses = backButtonCloses;

		if (m_TickButtonLabel != null)
		{
			m_TickButtonLabel.text = buttonText;
		}
		Display(title, body);
	}

	/// <summary>
	/// A message with Yes and No buttons. The back button counts as No.
	/// </summary>
	public void DisplayYesNoMessage(string title, string body, Action onYes, Action onNo)
	{
		ClearCallbacks();
		m_IsYesNo = true;
		m_OnYes = onYes;
		m_OnNo = onNo;
		Display(title, body);
	}

	public void OnTickPressed()
	{
		Close(m_OnTick);
	}

	public void OnYesPressed()
	{
		Close(m_OnYes);
	}

	public void OnNoPressed()
	{
		Close(m_OnNo);
	}

	protected override void BackButton()
	{
		if (m_IsYesNo)
		{
			OnNoPressed();
		}
		else if (m_BackButtonCloses)
		{
			Close(m_OnBack);
		}
	}

	private void Display(string title, string body)
	{
		m_TitleLabel.text = title;
		m_BodyLabel.text = body;

		if (m_TickButton != null)
		{
			m_TickButton.gameObject.SetActive(!m_IsYesNo);
		}
		if (m_YesButton != null)
		{
			m_YesButton.gameObject.SetActive(m_IsYesNo);
		}
		if (m_NoButton != null)
		{
			m_NoButton.gameObject.SetActive(m_IsYesNo);
		}

		ShowMenu();
	}

	/// <summary>
	/// The callbacks are cleared before the chosen one runs, so no button answers twice.
	/// </summary>
	private void Close(Action callback)
	{
		ClearCallbacks();
		HideMenu();
		if (callback != null)
		{
			callback();
		}
	}

	private void ClearCallbacks()
	{
		m_OnTick = null;
		m_OnBack = null;
		m_OnYes = null;
		m_OnNo = null;
	}
}
