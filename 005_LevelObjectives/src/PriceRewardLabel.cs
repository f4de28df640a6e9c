/*
 * Shows a price or reward on a UI widget: Set hides every optional part, then turns on only those
 * the PriceRewardType needs and fills in the text. SetFromItem picks the type from a store item's
 * first cost. Each serialized part may be left unassigned and is null-checked before use.
 * HasReceivedCosts is cleared at the start of SetFromItem and set at the end of Set, so it stays
 * false when the first cost is none of the three handled kinds.
 */
using SelnoRelClient.Store.Core;
using SelnoRelClient.MiderelTrollRace2.StoreItems;
using UnityEngine;

public class PriceRewardLabel : MonoBehaviour
{
	[SerializeField]
	[Header("-= Images =-")]
	private UISprite m_Sprite;

	[SerializeField]
	private GameObject m_Dice;

	[Header("-= Labels =-")]
	[SerializeField]
	private UILabel m_SoftCurrencyCostLabel;

	[SerializeField]
	private UILabel m_IAPLabel;

	public bool HasReceivedCosts;

	public PriceRewardLabel()
	{
	}

	public void Set(string label, PriceRewardLabel.PriceRewardType type, string spriteName = null)
	{
		if (this.m_IAPLabel != null)
		{
			this.m_IAPLabel.gameObject.SetActive(false);
		}
		if (this.m_Sprite != null)
		{
			this.m_Sprite.gameObject.SetActive(false);
		}
		if (this.m_Dice != null)
		{
			this.m_Dice.gameObject.SetActive(false);
		}
		if (this.m_SoftCurrencyCostLabel != null)
		{
			this.m_SoftCurrencyCostLabel.gameObject.SetActive(false);
		}
		switch (type)
		{
		case PriceRewardLabel.PriceRewardType.Coins:
		case PriceRewardLabel.PriceRewardType.Gems:
		case PriceRewardLabel.PriceRewardType.Other:
			if (this.m_Sprite != null)
			{
				this.m_Sprite.gameObject.SetActive(true);
				// Other always uses spriteName as given; Coins and Gems use it only when it is
				// non-empty, and otherwise fall back to a default currency sprite.
				if (type == PriceRewardLabel.PriceRewardType.Other || !string.IsNullOrEmpty(spriteName))
				{
					SingletonMonoBehaviour<global::UI>.Instance.SetSprite(this.m_Sprite, spriteName);
				}
				else
				{
					SingletonMonoBehaviour<global::UI>.Instance.SetSprite(this.m_Sprite, (type != PriceRewardLabel.PriceRewardType.Gems) ? "img_currency_coins_default" : "img_currency_gems_default");
				}
			}
			if (this.m_SoftCurrencyCostLabel != null)
			{
				this.m_SoftCurrencyCostLabel.gameObject.SetActive(true);
				this.m_SoftCurrencyCostLabel.text = label;
			}
			break;
		// IAP text falls back to the soft-currency label when no IAP label is assigned.
		case PriceRewardLabel.PriceRewardType.IAP:
			if (this.m_IAPLabel != null)
			{
				this.m_IAPLabel.gameObject.SetActive(true);
				this.m_IAPLabel.text = label;
			}
			else if (this.m_SoftCurrencyCostLabel != null)
			{
				this.m_SoftCurrencyCostLabel.gameObject.SetActive(true);
				this.m_SoftCurrencyCostLabel.text = label;
			}
			break;
		// Green dice show the dice object next to the soft-currency label, with no currency
		// sprite.
		case PriceRewardLabel.PriceRewardType.GreenDice:
			if (this.m_Dice != null)
			{
				this.m_Dice.SetActive(true);
			}
			if (this.m_SoftCurrencyCostLabel != null)
			{
				this.m_SoftCurrencyCostLabel.gameObject.SetActive(true);
				this.m_SoftCurrencyCostLabel.text = label;
			}
			break;
		}
		this.HasReceivedCosts = true;
	}

	public void SetFromItem(StoreItem currentStoreItem)
	{
		this.HasReceivedCosts = false;
		// Only Costs[0] is read, so the list must hold at least one cost.
		if (currentStoreItem.Costs[0] is InAppPurchaseCost)
		{
			string text;
			// The label shows the text that IsItemAvailableForPurchase gives back through its out
			// parameter.
			StoreManager.instance.IsItemAvailableForPurchase(currentStoreItem.Costs[0] as InAppPurchaseCost, out text);
			this.Set(text, PriceRewardLabel.PriceRewardType.IAP, null);
		}
		else if (currentStoreItem.Costs[0] is GemPackage)
		{
			this.Set((currentStoreItem.Costs[0] as GemPackage).decryptedGems.ToString(), PriceRewardLabel.PriceRewardType.Gems, null);
		}
		else if (currentStoreItem.Costs[0] is CoinPackage)
		{
			this.Set((currentStoreItem.Costs[0] as CoinPackage).decryptedCoins.ToString(), PriceRewardLabel.PriceRewardType.Coins, null);
		}
	}

	public enum PriceRewardType
	{
		Coins,
		Gems,
		IAP,
		GreenDice,
		Other
	}
}
