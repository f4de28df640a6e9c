using System;
using UnityEngine;

/// <summary>
/// Lets the player choose the game's language from a list of buttons, one a language. Choosing
/// loads that language's texts and closes the popup; labels take the new texts as they are shown
/// again.
/// </summary>
public class LanguagePopup : UISingletonScreen<LanguagePopup>
{
	[Serializable]
	public class LanguageOption
	{
		[Tooltip("Two-letter code of the language's localisation file, as in \"en\" or \"fr\".")]
		public string m_LanguageCode;
		public UIButton m_Button;
		public UILabel m_Label;
		[Tooltip("Shown on the current language's button only.")]
		public GameObject m_SelectedMark;
	}

	[SerializeField]
	private LanguageOption[] m_Options = new LanguageOption[0];

	[SerializeField]
	private UIButton m_CloseButton;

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
		m_Popup = true;

		for (int i = 0; i < m_Options.Length; i++)
		{
			LanguageOption option = m_Options[i];
			if (option.m_Button != null)
			{
				EventDelegate.Add(option.m_Button.onClick, () => OnLanguageChosen(option.m_LanguageCode));
			}
		}
		if (m_CloseButton != null)
		{
			EventDelegate.Add(m_CloseButton.onClick, HideMenu);
		}
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		RefreshOptions();
	}

	public void OnLanguageChosen(string languageCode)
	{
		SingletonMonoBehaviour<LocalisationManager>.Instance.LoadLocalisation(languageCode);
		HideMenu();
	}

	/// <summary>
	/// Each button names its language in the current language, and the current one is marked.
	/// </summary>
	private void RefreshOptions()
	{
		LocalisationManager localisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
		for (int i = 0; i < m_Options.Length; i++)
		{
			LanguageOption option = m_Options[i];
			if (option.m_Label != null)
			{
				option.m_Label.text = localisation.GetLocalisation("Language_" + option.m_LanguageCode);
			}
			if (option.m_SelectedMark != null)
			{
				option.m_SelectedMark.SetActive(option.m_LanguageCode == localisation.CurrentLanguage);
			}
		}
	}
}
