using System;
using UnityEngine;

/// <summary>
/// Shows an alert from localisation keys through the message popup. The alert has one button; its
/// handler runs once the alert has closed.
/// </summary>
public class AlertController : SingletonMonoBehaviour<AlertController>
{
	/// <summary>
	/// What a button handler answers: the alert closes.
	/// </summary>
	public enum Alert
	{
		CLOSE
	}

	/// <summary>
	/// An empty key leaves that text empty. The back button does not close the alert.
	/// </summary>
	public void Show(string titleKey, string bodyKey, string buttonKey, Func<Alert> onButton)
	{
		UISingletonScreen<Message>.Instance.DisplaySimpleLabelButtonMessage(Localise(titleKey), Localise(bodyKey), Localise(buttonKey),
			() =>
			{
				if (onButton != null)
				{
					onButton();
				}
			},
			null,
			false);
	}

	private static string Localise(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(key);
	}
}
