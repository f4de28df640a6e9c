/*
 * Shows the stored amount of one currency card, using CardManager to get that card's prefs key.
 * When a value animator is assigned, UpdateValue reads the current amount and, only if it differs
 * from the cached one, caches it, animates toward it and plays the update sound. Without an
 * animator, the base display handles the update.
 */
using UnityEngine;

public class UICardCurrencyDisplay : UIPrefsNumberDisplay
{
	[SerializeField]
	private AnimatedValue m_ValueAnimator = default(AnimatedValue);

	[SerializeField]
	private CardDefinition m_CurrencyCard;

	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_UpdateValueSound;

	protected override string CurrencyKey
	{
		get
		{
			return (!(m_CurrencyCard != null)) ? null : SingletonMonoBehaviour<CardManager>.Instance.GetCurrencyPrefsKey(m_CurrencyCard);
		}
	}

	public void OnValidate()
	{
		// A card of any other category is cleared in the editor, so CurrencyKey then returns null.
		if (m_CurrencyCard != null && m_CurrencyCard.Category != CardDefinition.CardCategory.Currency)
		{
			Debug.LogError("UI Card Currency display has been supplied a card of the wrong category! " + m_CurrencyCard.Category, base.gameObject);
			m_CurrencyCard = null;
		}
	}

	protected override void UpdateValue(bool immediate = false)
	{
		if (m_ValueAnimator != null)
		{
			int currencyValue = GetCurrencyValue();
			// Unchanged values return early, so the sound plays only on real changes.
			if (currencyValue != m_CachedValue)
			{
				m_CachedValue = currencyValue;
				m_ValueAnimator.SetTargetValue(currencyValue, immediate);
				m_UpdateValueSound.Play(null);
			}
		}
		else
		{
			base.UpdateValue(immediate);
		}
	}
}
