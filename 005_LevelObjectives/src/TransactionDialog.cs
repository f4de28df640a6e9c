using System;
using System.Collections;
using UnityEngine;
using SelnoRelClient.Store.Core;

/// <summary>
/// Tells the player that a purchase went through, through the message popup.
/// </summary>
public class TransactionDialog : SingletonMonoBehaviour<TransactionDialog>
{
	/// <summary>
	/// Opens the dialog after delay seconds of real time. onClosed runs when the player closes it,
	/// by its button or by the back button. The rewards have already been given by the store.
	/// </summary>
	public void OpenConsumableItemSuccessDialog(StoreRewardPackage[] rewards, float delay, Action onClosed)
	{
		StartCoroutine(OpenAfterDelay(delay, onClosed));
	}

	private IEnumerator OpenAfterDelay(float delay, Action onClosed)
	{
		if (delay > 0f)
		{
			yield return new WaitForSecondsRealtime(delay);
		}

		LocalisationManager localisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
		UISingletonScreen<Message>.Instance.DisplaySimpleMessage(localisation.GetLocalisation(LocalisationEnum.Success),
			localisation.GetLocalisation(LocalisationEnum.PurchaseComplete), onClosed, onClosed, true);
	}
}
