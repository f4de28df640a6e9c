/*
 * Builds the packs store grid and wires each tile's buy button. Populate clears the grid and walks
 * the packs storefront. It skips starter packs and non-consumables already bought, then fills a
 * tile with a card template, a cost, a localised title, the pack's card count and its
 * guaranteed-rarity lines. A buy click opens a confirmation popup, then runs the purchase, and on
 * success refreshes the store pages and tries to show the next queued pack. A grant handler
 * refreshes the pages when a non-consumable packs item is consumed while this group is active.
 */
using System;
using UnityEngine;
using BrivaRo.Store;
using BrivaRo.DesignPatterns.ServiceLocators;
using SelnoRelClient.Store.Core;

public class PacksPage : StorePanelGroup
{
	void Start()
	{
		System.Func<StoreFront> storeFront = GetPacksStoreFront;
		// Runs the storefront lookup now when the storefronts have loaded; its result is not kept.
		if (StoreManager.instance.IsInitialized) storeFront();
	}

	StoreFront GetPacksStoreFront()
	{
		return StoreManager.instance.StoreFrontCollection.GetStoreFront(Store_Consts.StoreFronts.PACKS);
	}

	protected override void Populate()
	{
		ClearGrid();
		// The packs storefront is fetched again on every populate, and the order of its Items
		// array sets the tile order.
		StoreFront front = StoreManager.instance.StoreFrontCollection.GetStoreFront(Store_Consts.StoreFronts.PACKS);

		for (int i = 0; i < front.Items.Length; i++)
		{
            if (front.Items[i].Name.StartsWith(Store_Consts.ItemNames.PACK_STARTER)) continue; // Filter 'First Pack' from list
			// Consumable items stay listed whatever their purchase state; only non-consumables
			// that were already bought are hidden.
			if (!front.Items[i].Consumable && StoreManager.instance.IsItemPurchased(front.Items[i].ItemId))
			{
			    continue;
			}
			// The tile is created before the card lookup. When no card definition matches the item
			// name, the loop moves on and this tile keeps its default contents.
			GameObject tile = CreateTile(front.Items[i].Name + "_item");

            // The card is found by the store item's name, so item names must match card definition
            // names for a tile to be filled.
            CardDefinition cardDef = CardManager.Instance.GetCardByName(front.Items[i].Name);
            if (!cardDef) continue;

            // Card background
		    CardTemplate cardTemplate = CardManager.Instance.InstantiateCardTemplate(cardDef, true); 
            Generic.ObjectAttach(cardTemplate.transform, tile.transform);
            Generic.ForceLayer(cardTemplate.gameObject, tile.gameObject.layer);

		    // Only the first cost package is shown, so Costs needs at least one entry.
		    StoreCostPackage storeCost = front.Items[i].Costs[0];
            UICostDisplay uiCost = tile.transform.GetComponentInChildren<UICostDisplay>();
            if (uiCost)
            {
                uiCost.Initialise(storeCost);
            }

            // Title
            UILabel cardName = tile.transform.Find("TopLabel").GetComponent<UILabel>();
            if (cardName)
            {
                cardName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(cardDef.CardText);
            }

            // Every random-card-pack reward writes the same Cards and Description labels, so when
            // there are several, the last one's values remain.
            for (int j = 0; j < front.Items[i].Rewards.Length; j++)
            {
                StoreRewardPackage reward = front.Items[i].Rewards[j];
                RandomCardPackRewardPackage cardPack = reward as RandomCardPackRewardPackage;
                if (cardPack != null)
                {
                    tile.transform.Find("Cards").GetComponent<UILabel>().text = cardPack.TargetCards.ToString();

                    // Layout and populate guarenteed rarity statements
                    const string begin = "Includes\n";
                    UILabel labels = tile.transform.Find("Description").GetComponentInChildren<UILabel>();

                    string[] strRarities = { "Uncommon", "Rare", "Epic", "Legendary" };
                    // This array lines up with strRarities by index. For example, guaranteed
                    // counts 0, 2, 0, 1 give "Includes", a blank line, "2x Rare" and "1x
                    // Legendary", because each entry adds its own newline after the newline
                    // already in begin.
                    RandomCardPackRewardPackage.RarityEntry[] rarities = {cardPack.UncommonRarity, cardPack.RareRarity, cardPack.EpicRarity, cardPack.LegendaryRarity};

                    labels.text = begin;
                    for (int k = 0; k < rarities.Length; ++k)
                    {
                        if (rarities[k].DecryptedGuaranteedCount <= 0) continue;
                        labels.text += "\n";
                        labels.text += string.Format("{0}x {1}", rarities[k].DecryptedGuaranteedCount, strRarities[k]);
                    }
                }
            }
            // assign event handler
		    UIButton button = tile.transform.Find("BuyButton").GetComponentInChildren<UIButton>();
		    // Clearing first leaves only this tile's handler on the button, even if the tile
		    // arrived with handlers attached.
		    button.onClick.Clear();
			
            // tie up the buy delegate with the current storefrontitem
            StoreItem studio_item = front.Items[i];

		    // The delegate captures studio_item, not front.Items[i]. The loop variable i is one
		    // shared variable, so a closure over it would see its final value when clicked.
		    button.onClick.Add(new EventDelegate(delegate() { OnBuyButtonClicked(null, studio_item); }));
        }

	    PopulationComplete();
	}
	
	/// <summary>
	/// Tiles pass null as sender. The purchase starts only when the popup invokes its callback, and
	/// no failure callback is given to the purchase call.
	/// </summary>
	public override void OnBuyButtonClicked(Transform sender, StoreItem thisStoreFrontItem)
	{
        UISingletonScreen<CardPackPurchasePopup>.Instance.ShowMenu(thisStoreFrontItem, () => // wrap in new delegate
        {
            StoreManager.instance.PurchaseAtUITransform(sender, thisStoreFrontItem, (item) =>
	        {
                RefreshStorePages();
                UISingletonScreen<OpenCardPackScreen>.Instance.TryShowNextPackInQueue(false, null);
            }, null);
        });
    }

    // Notified when items or entitlements are consumed
    // This can be used to update the currency value, or when entitlements are consumed
    // that affect certain items, such as cards
    void StoreManager_ItemGranted(StoreItem item, bool consumed, bool isItem)
    {
        // Grants that were not consumed, or that arrive while the group is inactive, are ignored.
        if (consumed && IsGroupActive)
        {
            // loop through all ui items, refreshing entitlement status
            // if necessary
            StoreFront front = StoreManager.instance.StoreFrontCollection.GetStoreFront(Store_Consts.StoreFronts.PACKS);
            
            for (int i = 0; i < front.Items.Length; i++)
            {
                // The consumable check reads the granted item, not the storefront entry. A refresh
                // runs once for each storefront entry whose id matches.
                if (item.ItemId == front.Items[i].ItemId && !item.Consumable)
                {
                    RefreshStorePages();
                }    
            }
        }
    }
}
