/*
 * Shows a purchase popup for a card pack store item. It fills in the pack's sprite, title, cost
 * and guaranteed card counts per rarity. The two-argument ShowMenu stores the callback that
 * OnPurchaseButtonPressed later invokes, replacing any earlier one.
 */
using System;
using SelnoRelClient.Store.Core;

using UnityEngine;
using SelnoRelClient.Store;

public class CardPackPurchasePopup : UISingletonScreen<CardPackPurchasePopup>
{
	[SerializeField] private UILabel m_PackTitle = null;
	[SerializeField] private UIGrid m_Grid = null;
    [SerializeField] private UILabel m_CardsCountLabel = null;
	[SerializeField] private UILabel m_UncommonCountLabel = null;
	[SerializeField] private UILabel m_RareCountLabel = null;
	[SerializeField] private UILabel m_EpicCountLabel = null;
	[SerializeField] private UILabel m_LegendaryCountLabel = null;
	[SerializeField] private UICostDisplay m_CostDisplay = null;
    [SerializeField]private UISprite m_PackSprite = null;

	/// <summary>
	/// Set on each ShowMenu call and may be null, in which case pressing purchase only hides the
	/// popup.
	/// </summary>
	private Action m_PurchaseCallback;

    protected override string m_ScreenName
    {
        get { return name; }
    }

	public void ShowMenu( StoreItem storeItem, Action playerPurchasedCallback )
	{
			m_PurchaseCallback = playerPurchasedCallback;
        ShowMenu();
        InitialiseCardInfo(storeItem);
	}

	public void OnPurchaseButtonPressed()
	{
		// The popup makes no purchase itself: it hides first, then hands control to the caller's
		// callback.
		HideMenu();
		if (m_PurchaseCallback != null)
		{
			m_PurchaseCallback();
		}
	}

	private void InitialiseCardInfo( StoreItem storeItem )
	{
        // Set up the card ui with sprite and buy cost etc
        CardDefinition cardPackDef = CardManager.Instance.GetCardByName(storeItem.Name);
		// A temporary card template is built only to read the sprite name of its first UISprite,
		// and is destroyed straight after.
		CardTemplate dummyTemplate = CardManager.Instance.InstantiateCardTemplate(cardPackDef,true);
		m_PackSprite.spriteName = dummyTemplate.GetComponentInChildren<UISprite>().spriteName;
		Destroy(dummyTemplate.gameObject);
        // Only the first cost is shown, so Costs must hold at least one entry.
        StoreCostPackage costPackage = storeItem.Costs[0];
        m_CostDisplay.Initialise(costPackage);

        // Set up the pack's title from the card's localised text

		m_PackTitle.text = LocalisationManager.Instance.GetLocalisation(cardPackDef.CardText);

        // Set up Description box showing the card details

        for (int i = 0; i < storeItem.Rewards.Length; i++)
        {			
			// Rewards of other types are skipped, and if several card-pack rewards exist, the last
			// one's counts win.
			RandomCardPackRewardPackage rewardPackage = storeItem.Rewards[i] as RandomCardPackRewardPackage;
			
			if (rewardPackage != null)
            {
                m_CardsCountLabel.text = rewardPackage.TargetCards.ToString();
                int[] counts = { rewardPackage.UncommonRarity.DecryptedGuaranteedCount, rewardPackage.RareRarity.DecryptedGuaranteedCount, rewardPackage.EpicRarity.DecryptedGuaranteedCount, rewardPackage.LegendaryRarity.DecryptedGuaranteedCount };

                // Each rarity row is hidden when its guaranteed count is zero, so counts {2,1,0,0}
                // leave only the uncommon and rare rows visible.
                m_UncommonCountLabel.transform.parent.gameObject.SetActive(counts[0] > 0);
                m_UncommonCountLabel.text = counts[0].ToString();

                m_RareCountLabel.transform.parent.gameObject.SetActive(counts[1] > 0);
                m_RareCountLabel.text = counts[1].ToString();

                m_EpicCountLabel.transform.parent.gameObject.SetActive(counts[2] > 0);
                m_EpicCountLabel.text = counts[2].ToString();

                m_LegendaryCountLabel.transform.parent.gameObject.SetActive(counts[3] > 0);
                m_LegendaryCountLabel.text = counts[3].ToString();

                // Re-lays out the grid after rows have been shown or hidden.
                m_Grid.Reposition();
            }
        }
    }
}
