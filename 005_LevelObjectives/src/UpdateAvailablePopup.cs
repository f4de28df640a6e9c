/*
 * Non-dismissable popup, raised through the MessageManager, that asks the player to update and
 * opens the configured update URL. ShowMenu fills the title and one row per Content entry from
 * localisation keys, hiding rows that have no text. ReadyToDisplayMessage answers true once after
 * OnTestMessage, and otherwise when IsRequiredClientVersion returns false.
 */
using System;
using MessageScreens;
using UnityEngine;

public class UpdateAvailablePopup : UISingletonScreen<UpdateAvailablePopup>, IMessage
{
	[Serializable]
	public class Content
	{
		public GameObject Root;

		public UILabel Label;
	}

	public UILabel title;

	[SerializeField]
	private Content[] m_Content;

	private bool m_SuccessfulLocalisationLoad;

	private bool m_TestMessage;

	protected override string m_ScreenName
	{
		get
		{
			return base.name;
		}
	}

	public static void CreateMessage()
	{
		if (SingletonMonoBehaviour<MessageManager>.Instance != null)
		{
			SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("UpdateAvailablePopupData");
		}
	}

	protected override void BackButton()
	{
		Debug.Log("iOS back button pressed. Ignoring as this popup should be non-dismissable.");
	}

	public void OnUpdateClicked()
	{
		string updateUrl = SingletonMonoBehaviour<HTR2StaticConfig>.Instance.updateUrl;
		if (!string.IsNullOrEmpty(updateUrl))
		{
			Application.OpenURL(updateUrl);
		}
		else
		{
			Debug.LogError("Attempted to open update URL but no URL is set");
		}
	}

	public void OnTestMessage(out object outData)
	{
		m_TestMessage = true;
		outData = null;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		string value;
		SingletonMonoBehaviour<HTR2StaticConfig>.Instance.TryGetLocalisation(LocalisationEnum.UpdateAvailable_Title, out value);
		title.text = value;
		for (int i = 0; i < m_Content.Length; i++)
		{
			// Rows are numbered from 1, so m_Content[0] reads UpdateAvailable_DialogLine1.
			string key = "UpdateAvailable_DialogLine" + (i + 1);
			if (!SingletonMonoBehaviour<HTR2StaticConfig>.Instance.TryGetLocalisation(key, out value))
			{
				// A missing key clears the value, so the row hides rather than reusing the
				// previous lookup's text.
				value = null;
			}
			if (m_Content[i].Root == null || m_Content[i].Label == null)
			{
				Debug.LogError("Invalid content row");
			}
			else
			{
				m_Content[i].Root.SetActive(!string.IsNullOrEmpty(value));
				m_Content[i].Label.text = value;
			}
		}
	}

	public void MessageSetup(MessageManager.MessageData data)
	{
	}

	public void OnMessageManagerWillShow()
	{
	}

	public bool ReadyToDisplayMessage()
	{
		if (m_TestMessage)
		{
			// The flag is cleared so that a test forces the popup only once.
			m_TestMessage = false;
			return true;
		}
		return !SingletonMonoBehaviour<UI>.Instance.IsRequiredClientVersion();
	}
}
