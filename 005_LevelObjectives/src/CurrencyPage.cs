/*
 * Builds the grid for the Currency store front. Each item gets a tile filled with its card's
 * template, its in-app price, its Sparks or Kudos reward amount and a buy button that leads to the
 * panel's purchase handler. Populate clears the grid before creating tiles and signals completion
 * afterwards.
 */
using System;
using UnityEngine;
using SelnoRelClient.Store.Core;
using SelnoRelClient.Welrovio.StoreItems;

public class CurrencyPage : StorePanelGroup
{
	/// <summary>
	/// Fills one tile. An item with no matching card logs an error and leaves its tile unfilled.
	/// Only the first cost and the first reward are read, so Costs and Rewards each need at least
	/// one entry.
	/// </summary>
	public static void PopulateIndividualTile(StoreItem item, GameObject root, System.Action<StoreItem> onPurchase)
	{
		CardDefinition card = CardManager.Instance.GetCardByName(item.Name);

		if (card == null)
		{
			Debug.LogError("ERROR: There is no card with the name " + item.Name);
			return;
		}

		var storeItem = item;
		InAppPurchaseCost iapCost = storeItem.Costs[0] as InAppPurchaseCost;

		CardTemplate template = CardManager.Instance.InstantiateCardTemplate(card, true);
		Generic.ObjectAttach(template.transform, root.transform);
		// Puts the template on the tile's layer, which Unity cameras use to choose what they draw.
		Generic.ForceLayer(template.gameObject, root.gameObject.layer);
		if (template.Sprite != null)
			template.Sprite.spriteName = card.ForegroundSprite;

		if (iapCost != null)
		{
			UILabel costLabel = root.transform.Find("Cost").GetComponentInChildren<UILabel>();
			string displayPrice;
			// The availability result is ignored, and only the price string returned through
			// displayPrice is used.
			StoreManager.instance.IsItemAvailableForPurchase(iapCost, out displayPrice);
			costLabel.text = displayPrice;
		}

		var rewardPackage = storeItem.Rewards[0] as SparksRewardPackage;
		if (rewardPackage != null)
		{
			root.transform.Find("Reward").Find("Sparks").GetComponentInChildren<UILabel>().text = "x " + rewardPackage.decryptedMinSparks;
			root.transform.Find("Reward").Find("Duration").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(card.CardText);
		}

		var rewardPackage2 = storeItem.Rewards[0] as KudosRewardPackage;
		if (rewardPackage2 != null)
		{
			root.transform.Find("Reward").Find("Kudos").GetComponentInChildren<UILabel>().text = "x " + rewardPackage2.decryptedMinKudos;
			root.transform.Find("Reward").Find("Duration").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(card.CardText);
		}

		UIButton buyButton = root.transform.Find("Buy").GetComponentInChildren<UIButton>();
		// Clearing first stops a reused tile's button from also firing handlers added by an
		// earlier population.
		buyButton.onClick.Clear();
		buyButton.onClick.Add(new EventDelegate(() =>
		{
			onPurchase(item);
		}));
	}

	protected override void Populate()
	{
		this.ClearGrid();

		StoreFront sf = StoreManager.instance.StoreFrontCollection.GetStoreFront("Currency");
		for (int i = 0; i < sf.Items.Length; i++)
		{
			GameObject root = this.CreateTile(sf.Items[i].Name);
			PopulateIndividualTile(sf.Items[i], root, this.OnGeneratePurchaseMessage);
		}

		this.PopulationComplete();
	}

	/// <summary>
	/// A tile's buy button starts the purchase of its item.
	/// </summary>
	private void OnGeneratePurchaseMessage(StoreItem item)
	{
		this.OnBuyButtonClicked(null, item);
	}
}
