/*
 * Runs the screen for buying extra copies of a trick card with kudos. PurchaseCard stores the
 * card, the number of copies that can be bought, the upgrade count and a success callback, then
 * shows the screen and fills it in. The buy buttons build a one-off store item whose kudos cost
 * comes from the per-card price of the rarity's bonus-card item. They pass it to StoreManager, and
 * after a successful purchase a success dialog's action reports the card and count back to the
 * caller. Closing clears the callback, so a purchase that finishes later reports nothing.
 */
using SelnoRelClient.Welrovio.StoreItems;
using System;
using UnityEngine;
using AntiCheat = CodeStage.AntiCheat.ObscuredTypes;
using Store = SelnoRelClient.Store.Core;

public class FeaturedCardPurchase : UISingletonScreen<FeaturedCardPurchase>
{
	/// <summary>
	/// The screen is identified by its GameObject's name.
	/// </summary>
	protected override string m_ScreenName { get { return name; } }
	#region Fields
	[SerializeField] private UILabel		m_CardTitle;
	[SerializeField] private UILabel		m_MultiBuyQuantity;
	[SerializeField] private UILabel		m_CardProgress;
	[SerializeField] private UICostDisplay	m_SparksCostOne;
	[SerializeField] private UICostDisplay	m_SparksCostMany;
	[SerializeField] private UISprite		m_SegmentSprite;
	[SerializeField] private UISprite		m_ProgressBarSprite;
	[SerializeField] private UISprite		m_CentreGemSprite;
	[SerializeField] private UISprite[]		m_TintableObjects;
	[SerializeField] private GameObject		m_BuyManyButtonRoot;
	[SerializeField] private GameObject		m_BuyOneButtonRoot;
	[SerializeField] private GameObject		m_UpgradeAvailableAlert = null;
	[SerializeField] private UIProgressBar	m_CardProgressBar = null;
	[SerializeField] private UILabel		m_CardsLeftCountLabel = null;
	[SerializeField] private GameObject		m_CardRoot = null;

	/// <summary>
	/// The rarity name is appended to this prefix to pick the spinning gem sprite.
	/// </summary>
	[SerializeField] private string		m_RarityGemPrefix = "UI_Card_SpinningRarity_";
	/// <summary>
	/// The upgrade target, padded to two digits, is appended to this prefix. A target of 6 selects
	/// the sprite ending "06".
	/// </summary>
	[SerializeField] private string		m_SegmentPrefix = "UI_Card_ProgressSegment_";
	/// <summary>
	/// The largest upgrade target that has a segment sprite. Larger targets hide the segment
	/// sprite.
	/// </summary>
	[SerializeField] private int		m_MaximumSegments = 24;

	private AntiCheat.ObscuredInt		m_NumCardsAvailable;
	private AntiCheat.ObscuredInt		m_UpgradeQuantity;
	private CardDefinition				m_CardDefinition;
	private Action<CardDefinition, int>	m_OnPurchaseSuccess;
	#endregion Fields

	#region Public
	/// <summary>
	/// Stores the inputs before Initialise runs, because every cost and label is derived from them.
	/// </summary>
	public void PurchaseCard(CardDefinition card, int numCardsAvailable, int upgradeQuantity, Action<CardDefinition, int> OnSuccess = null) {
		// m_CardDefinition must be a TrickCardDefinition. The rarity lookups cast it to that type.
		m_CardDefinition = card;
		m_NumCardsAvailable = numCardsAvailable;
		m_UpgradeQuantity = upgradeQuantity;
		m_OnPurchaseSuccess = OnSuccess;
		ShowMenu();
		Initialise();
	}
	#endregion Public

	#region Button Callbacks
	public void OnBuyOnceClicked() {
		var item = StoreManager.instance.StoreFrontCollection.GetStoreItem(StoreCollections.BonusCards,
			string.Format(Store.StoreIDs.BUY_BONUS_CARD, ((TrickCardDefinition)m_CardDefinition).TrickRarity.ToString()));
		var kudosCost = new KudosCostPackage();
		// Cost of one card: the unit price times (1 + upgradeQuantity - numCardsAvailable). With a
		// price of 10, 6 and 5, that is 10 * 2 = 20, the same value Initialise shows.
		kudosCost.decryptedKudos = ((KudosCostPackage)item.Costs[0]).decryptedKudos * (1 + m_UpgradeQuantity - m_NumCardsAvailable);
		Store.StoreItem dynamicStoreItem = new Store.StoreItem
		{
			Consumable = true,
			ItemEnabled = true,
			Name = string.Format(Store.StoreIDs.BUY_BONUS_CARD, ((TrickCardDefinition)m_CardDefinition).TrickRarity.ToString()),
			Costs = new Store.StoreCostPackage[] { kudosCost },
			Rewards = new Store.StoreRewardPackage[] { },
			CostsAlt = new Store.StoreCostPackage[] { },
			DiscountValue = 0,
			IsDiscounted = false,
			ItemId = 321654321,
			MetaTag = null,
		};
		// This screen stays open after a single purchase. The multi-buy path hides it.
		PurchaseCardCallback(dynamicStoreItem, 1);
	}

	public void OnBuyMultiClicked() {
		string itemName = string.Format( Store.StoreIDs.BUY_BONUS_CARD, ((TrickCardDefinition)m_CardDefinition).TrickRarity.ToString() );
		var item = StoreManager.instance.StoreFrontCollection.GetStoreItem(StoreCollections.BonusCards, itemName);

		var currentLevel = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_CardDefinition);
		CardManager.CardLevelInfo currentLimits = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(( (TrickCardDefinition)m_CardDefinition ).TrickRarity, currentLevel);
		int upgradeQuantity = SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_CardDefinition);

		KudosCostPackage dynamicCostPackage = new KudosCostPackage();
		if (dynamicCostPackage != null){
			//Fake cost subtraction
			dynamicCostPackage.decryptedKudos = ((KudosCostPackage)item.Costs[0]).decryptedKudos * m_NumCardsAvailable * (m_UpgradeQuantity - m_NumCardsAvailable);

			//Cost1 Kudos
			int multiplier = ((KudosCostPackage)item.Costs[0]).decryptedKudos;
			int totalCostImpact = multiplier * m_UpgradeQuantity;
			// Adds the unit price times (U - a) for a from numCardsAvailable up to U, on top of
			// price * U. Here U is the stored upgrade quantity.
			for (int a = m_NumCardsAvailable; a <= m_UpgradeQuantity; a++) {
				int instanceMultiplier = m_UpgradeQuantity - a;
				int tempCostImpact = multiplier * instanceMultiplier;
				totalCostImpact += tempCostImpact;
			}

			//Pure total
			int pureTotal = 0;
			// Sums the unit price times 0, 1, …, U-1.
			for (int a = 0; a < m_UpgradeQuantity; a++) {
				pureTotal += ( multiplier * a );

			}
			// Matches the "many" figure in Initialise, so the charge equals the displayed cost.
			// With a price of 10, U = 6 and 5 available: 150 - (60 + 10) = 80.
			dynamicCostPackage.decryptedKudos = pureTotal - totalCostImpact;
		}
		Store.StoreItem dynamicStoreItem = new Store.StoreItem
		{
			Consumable = true,
			ItemEnabled = true,
			Name = Store.StoreIDs.BUY_CARD_MULTIPLE,
			Costs = new Store.StoreCostPackage[] { dynamicCostPackage },
			Rewards = new Store.StoreRewardPackage[] { },
			CostsAlt = new Store.StoreCostPackage[] { },
			DiscountValue = 0,
			IsDiscounted = false,
			ItemId = 321654321,
			MetaTag = null,
		};

		// The whole available count is reported to the success callback.
		PurchaseCardCallback(dynamicStoreItem, m_NumCardsAvailable);
		HideMenu();
	}

	private void PurchaseCardCallback(Store.StoreItem storeItem, int numCardsAvailable) {
		// The purchase is anchored at the card root's transform. On success, the item's rewards
		// are shown in the consumable dialog.
		StoreManager.instance.PurchaseAtUITransform(m_CardRoot.transform, storeItem, (Store.StoreItem itemInfo) => {
			SingletonMonoBehaviour<TransactionDialog>.Instance.OpenConsumableItemSuccessDialog(itemInfo.Rewards, 0f, () => {
				// The field is read only when the dialog action runs. If close was pressed before
				// then, the callback is null and is skipped.
				if (m_OnPurchaseSuccess != null) {
					m_OnPurchaseSuccess(m_CardDefinition, numCardsAvailable);
				}
			});
		}, null);
	}

	public void OnHackyClosePressed() {
		// Dropping the callback before hiding means a purchase already in progress cannot report
		// success to the caller.
		m_OnPurchaseSuccess = null;
		HideMenu();
	}
	#endregion Button Callbacks

	#region Private
	private void Initialise() {
		SetRarityColour();

		// Clears the previous card's visuals so that only one card template sits under the root.
		// The root's own sprite is hidden behind it.
		NGUITools.DestroyChildren(m_CardRoot.transform);
		m_CardRoot.GetComponent<UISprite>().enabled = false;


		CardTemplate cardTemplate = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(m_CardDefinition, true);
		Generic.ObjectAttach(cardTemplate.transform, m_CardRoot.transform);
		// Puts the new card on the root's layer, so it is drawn by the same camera as the rest of
		// the screen.
		Generic.ForceLayer(cardTemplate.gameObject, m_CardRoot.gameObject.layer);

		// Cost per 1
		var item1 = StoreManager.instance.StoreFrontCollection.GetStoreItem(StoreCollections.BonusCards,
			string.Format(Store.StoreIDs.BUY_BONUS_CARD, ((TrickCardDefinition)m_CardDefinition).TrickRarity.ToString()));
		var row1Cost = item1.Costs[0] as KudosCostPackage;
		var currentLevel = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_CardDefinition);
		CardManager.CardLevelInfo currentLimits = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(((TrickCardDefinition)m_CardDefinition).TrickRarity, currentLevel);
		// This count comes from CardManager and drives the progress text, bar and alert. The costs
		// use the m_UpgradeQuantity passed to PurchaseCard instead.
		int upgradeQuantity = SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_CardDefinition);

		m_CardTitle.text = m_CardDefinition.Name;
		m_CardProgress.text = upgradeQuantity + "/" + currentLimits.NextUpgradeTargetCards;
		m_MultiBuyQuantity.text = "x" + m_NumCardsAvailable;

		//For buying one upgrade
		int cost = row1Cost.decryptedKudos * (1 + m_UpgradeQuantity - m_NumCardsAvailable);

		//Yeah ok this looks scary but all it does is replicate the logic used in the upgrade panel which is:
		// It needs a cost for 1
		// It needs a cost for all x
		// Where x is equal to how many cards you currently have
		// To get the cost for all x it has to basically deduct all cards you aready have, which in this case is defined by m_NumCardsAvailable so
		// m_UpgradeQuantity - m_NumCardsAvailable gets you only how many cards you actually need which you multiply by the cost per card to get the cost rate 
		// The loop that follows basically deducts all the groups from lowest to highest that you aready have acquired
		int multiplier = ((KudosCostPackage)item1.Costs[0]).decryptedKudos;
		// This block repeats the multi-buy calculation in OnBuyMultiClicked exactly. A change to
		// one must be made to the other.
		int totalCostImpact = multiplier * m_UpgradeQuantity;
		for (int a = m_NumCardsAvailable; a <= m_UpgradeQuantity; a++) {
			int instanceMultiplier = m_UpgradeQuantity - a;
			int tempCostImpact = multiplier * instanceMultiplier;
			totalCostImpact += tempCostImpact;
		}
		int pureTotal = 0;
		for (int a = 0; a < m_UpgradeQuantity; a++) {
			pureTotal += ( multiplier * a );
		}
		int cost2 = pureTotal - totalCostImpact;

		m_SparksCostOne.Initialise(cost, Constants.kCurrencyKey_Kudos);
		m_SparksCostMany.Initialise(cost2, Constants.kCurrencyKey_Kudos);

		m_BuyManyButtonRoot.SetActive(true);
		// The upgrade alert shows once the owned count reaches the next target. Its tween restarts
		// from the beginning each time the screen opens.
		m_UpgradeAvailableAlert.SetActive(currentLimits.NextUpgradeTargetCards <= upgradeQuantity);
		m_UpgradeAvailableAlert.GetComponentInChildren<UITweener>(true).ResetToBeginning();
		m_UpgradeAvailableAlert.GetComponentInChildren<UITweener>(true).PlayForward();

		// One step per card from 0 up to the target, so a target of 6 gives 7 steps.
		m_CardProgressBar.numberOfSteps = currentLimits.NextUpgradeTargetCards + 1;
		// Fill is owned divided by target, so 3 of 6 gives 0.5.
		m_ProgressBarSprite.fillAmount = (1f / currentLimits.NextUpgradeTargetCards) * upgradeQuantity;

		if (currentLimits.NextUpgradeTargetCards <= m_MaximumSegments) {
			SingletonMonoBehaviour<UI>.Instance.SetSprite(m_SegmentSprite, m_SegmentPrefix + currentLimits.NextUpgradeTargetCards.ToString("D2"));
		} else {
			// Only the hide is done here. Nothing in this method makes the segment sprite visible
			// again.
			m_SegmentSprite.gameObject.SetActive(false);
		}

		SingletonMonoBehaviour<UI>.Instance.SetSprite(m_CentreGemSprite, m_RarityGemPrefix + (m_CardDefinition as TrickCardDefinition).TrickRarity.ToString());
		// Multi-buy needs more than one available card, and single buy needs at least one.
		m_BuyManyButtonRoot.GetComponentInChildren<UIButton>().isEnabled = m_NumCardsAvailable > 1;
		m_BuyOneButtonRoot.GetComponentInChildren<UIButton>().isEnabled = m_NumCardsAvailable > 0;

		m_CardsLeftCountLabel.text = "COLLECTED: " + m_NumCardsAvailable;
	}

	/// <summary>
	/// Picks the light colour for the card's rarity, with white for any other value. The colour is
	/// applied to every tintable sprite.
	/// </summary>
	private void SetRarityColour() {
		Color colour;

		switch ((m_CardDefinition as TrickCardDefinition).TrickRarity) {
			case eTrickRarity.Common:
				colour = SingletonMonoBehaviour<RarityColourManager>.Instance.CommonColours.LightColour;
				break;
			case eTrickRarity.Uncommon:
				colour = SingletonMonoBehaviour<RarityColourManager>.Instance.UncommonColours.LightColour;
				break;
			case eTrickRarity.Rare:
				colour = SingletonMonoBehaviour<RarityColourManager>.Instance.RareColours.LightColour;
				break;
			case eTrickRarity.Epic:
				colour = SingletonMonoBehaviour<RarityColourManager>.Instance.EpicColours.LightColour;
				break;
			case eTrickRarity.Legendary:
				colour = SingletonMonoBehaviour<RarityColourManager>.Instance.LegendaryColours.LightColour;
				break;
			default:
				colour = Color.white;
				break;
		}

		for (int i = 0; i < m_TintableObjects.Length; i++) {
			m_TintableObjects[i].color = colour;
		}
	}
	#endregion Private
}
