/*
 * Runs a store tab of daily featured cards, one card for each configured slot, each slot with its
 * own rarity and stock limit. On start it gathers the cards unlocked up to the player's XP level,
 * sorted by name. It picks or restores a card for each slot, keeps those picks in User settings
 * keyed by slot index, and restores the countdown window. Update shows the time left and, once the
 * window ends, moves every slot to the next card of its rarity and resets its purchase count.
 * PopulateCards rebuilds the tiles from the stored settings. Purchases go through a purchase
 * screen whose callback raises the per-slot count, and that count drives the price and the
 * remaining-stock label.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SelnoRelClient;
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = System.Random;

public class FeaturedPage : StorePanelGroup
{
    /// <summary>
    /// Raised by CardDefinitionPurchased after the slot count and the inventory have been updated;
    /// the shown call passes true for failsafe.
    /// </summary>
    public delegate void FeaturedCardPurchaseEvent(CardDefinition purchasedCard, bool failsafe);
    public static event FeaturedCardPurchaseEvent OnFeaturedCardPurchase;

    [Serializable]
    private struct FeaturedCardSlot
    {
        public eTrickRarity Rarity;
        public int Stock;
    }

    /// <summary>
    /// A slot's position in this array is its slot number, and it must match both the index in
    /// m_TodaysCards and the suffix of the "FeaturedCardDefinition" and "FeaturedCardCount_"
    /// setting keys.
    /// </summary>
    [SerializeField] private FeaturedCardSlot[] m_FeaturedCardSlots;
    [SerializeField] private Color m_PriceColour;
    [SerializeField] private Color m_CantAffordColour;
    [SerializeField] private UISprite m_TimeProgressBar;
    [SerializeField] private UILabel m_TimeLabel;

    public static int[] FeaturedCardCount;


    /// <summary>
    /// The start and end of the current countdown window; Update compares the current time against
    /// the end and draws the progress bar as time left over window length.
    /// </summary>
    private DateTime m_FeaturedCardTimerStart;
    private DateTime m_FeaturedCardTimerEnd;

    private CardDefinition[] m_AllCards;
    /// <summary>
    /// Kept in slot order, so IndexOf maps a card back to its slot; BuildTodaysCards rejects
    /// duplicates so that this lookup stays one-to-one.
    /// </summary>
    private List<CardDefinition> m_TodaysCards;

    /// <summary>
    /// Rebuilt by each PopulateCards call; GetCostDisplay and GetAmountLabel search these lists for
    /// the tile whose card template matches.
    /// </summary>
    private List<UICostDisplay> m_ItemPriceLabels;
    private List<UILabel> m_ItemAmountLabels;

    /// <summary>
    /// Update does nothing until Start has built the cards and the timers.
    /// </summary>
    private ObscuredBool m_IsInitialised = false;

    private void OnEnable()
    {

    }

    // Use this for initialization
    void Start ()
    {
        m_TodaysCards = new List<CardDefinition>();

        m_AllCards = SingletonMonoBehaviour<CardManager>.Instance.GetCardsUnlockedUptoXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
        // Sorting by name gives the rarity-filtered lists a stable order, which the rotation in
        // GetNextTrick and the same-rarity reorder both index into.
        Array.Sort(m_AllCards,
            delegate(CardDefinition definition, CardDefinition cardDefinition)
            {
                return definition.Name.CompareTo(cardDefinition.Name);
            });

        // BuildTodaysCards must run before PopulateCards, because PopulateCards reads the card
        // names that it writes to settings.
        BuildTodaysCards();
        BuildTimers();
        m_IsInitialised = true;

        PopulateCards();

        // Trigger store panel refresh, because it gets initialised before this.
        RefreshStorePages();
        }
	
	// Update is called once per frame
	void Update () 
    {
		if (!m_IsInitialised)
            return;

	    // AdvanceCards moves the window end to the end of the current day, so this branch fires
	    // once per window rather than on every frame.
	    if (SelnoRelTime.UtcNow > m_FeaturedCardTimerEnd)
	    {
	        AdvanceCards();
	    }
	    else
	    {
	        TimeSpan timeSpan = m_FeaturedCardTimerEnd - SelnoRelTime.UtcNow;
	        m_TimeLabel.text = timeSpan.ToSignificantValues();
	        // Fraction of the window still left, e.g. 6 hours remaining of a 24-hour window gives
	        // a fill of 0.25.
	        m_TimeProgressBar.fillAmount = (float) (timeSpan.TotalSeconds/(m_FeaturedCardTimerEnd - m_FeaturedCardTimerStart).TotalSeconds);
	    }
	}

    private void BuildTodaysCards()
    {
        CardDefinition[] selectionArray;

        int i;
        int iterations;
        // The slot index i advances only when a card is accepted, so a random pick that duplicates
        // an earlier slot is retried for the same slot; the cap of 50 attempts stops the loop,
        // which can leave fewer cards than slots when too few distinct cards exist.
        for (iterations = 50, i = 0; iterations > 0 && i < m_FeaturedCardSlots.Length; iterations--)
        {
            string setting;
            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardDefinition" + i, out setting))
            {
                CardDefinition[] uncachedSelectionArray = GetPossibleCards(m_AllCards,
                   m_FeaturedCardSlots[i].Rarity);
                if (uncachedSelectionArray != null && uncachedSelectionArray.Length > 0)
                {
                    // A slot with no stored card gets a random card of its rarity, and the choice
                    // is saved so the same card comes back on later starts.
                    int randNext = UnityEngine.Random.Range(0, uncachedSelectionArray.Length);
                    if (!m_TodaysCards.Contains(uncachedSelectionArray[randNext]))
                    {
                        SingletonMonoBehaviour<User>.Instance.SetSetting("FeaturedCardDefinition" + i, uncachedSelectionArray[randNext].Name);
                        m_TodaysCards.Add(uncachedSelectionArray[randNext]);
                        i++;
                    }
                }
            }
            else
            {
                // A slot with a stored card reuses it, looked up by name among the currently
                // unlocked cards.
                CardDefinition cachedCard = GetPossibleCard(setting);
                if (!m_TodaysCards.Contains(cachedCard))
                {
                    m_TodaysCards.Add(cachedCard);
                    InitialiseFeaturedCard(cachedCard);
                    i++;
                }
            }
        }

        // Check if the rarities are the same, if so then the shout always match and we will need to reorder to ensure a mix.
        if (m_FeaturedCardSlots[0].Rarity == m_FeaturedCardSlots[m_FeaturedCardSlots.Length-1].Rarity)
        {
            int previousId = 0;
            int newId = 0;
            string setting = null;
            SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardDefinition" + 0, out setting);
            selectionArray = GetPossibleCards(m_AllCards, m_FeaturedCardSlots[0].Rarity);
            if (selectionArray.Length > 0)
            {
                for(int index=0; index < selectionArray.Length; index++)
                {
                    if (selectionArray[index].Name.Equals(setting))
                    {
                        previousId = index;
                        break;
                    }
                } 

                // Make a new suggestion
                newId = previousId + (int)Mathf.Ceil((float)selectionArray.Length / 2f);
                if (newId >= selectionArray.Length)
                    newId = newId - selectionArray.Length;


                // The replacement is applied only if it is not already one of today's cards; it
                // overwrites both the last list entry and the last slot's setting.
                if (!m_TodaysCards.Contains(selectionArray[newId]))
                {
                    m_TodaysCards[m_TodaysCards.Count - 1] = selectionArray[newId];
                    SingletonMonoBehaviour<User>.Instance.SetSetting("FeaturedCardDefinition" + (m_FeaturedCardSlots.Length-1), selectionArray[newId].Name);
                }
            }
        }
    }
    
    private void BuildTimers()
    {
        long timerStartTime = 0;
        // A saved start time is restored; without one the window begins at the start of today, and
        // in both cases it ends one day after the start.
        if (SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardTimerStart", out timerStartTime)) // Check for when the timer was started
        {
            m_FeaturedCardTimerStart = SelnoRelTime.Convert(timerStartTime, DateTimeKind.Utc); // If found, use that time
        }
        else
        {
            long todaysStart = SelnoRelTime.GetStartOfDay(SelnoRelTime.UtcNow); // Otherwise use default time, the beginning of today
            m_FeaturedCardTimerStart = SelnoRelTime.Convert(todaysStart, DateTimeKind.Utc);
        }
        m_FeaturedCardTimerEnd = m_FeaturedCardTimerStart.AddDays(1);
    }

    [ContextMenu("Advance Cards")]
    private void AdvanceCards()
    {
        // The new window is the current day's start to end, not the old start plus one day, so
        // time missed while the game was closed is not counted into the next window.
        long todaysEnd = SelnoRelTime.GetEndOfDay(SelnoRelTime.UtcNow);
        m_FeaturedCardTimerEnd = SelnoRelTime.Convert(todaysEnd, DateTimeKind.Utc);

        long todaysStart = SelnoRelTime.GetStartOfDay(SelnoRelTime.UtcNow);
        m_FeaturedCardTimerStart = SelnoRelTime.Convert(todaysStart, DateTimeKind.Utc);
        SingletonMonoBehaviour<User>.Instance.SetSetting("FeaturedCardTimerStart", todaysStart);

        // Only slots with a stored card are advanced; each moves to the next card of its rarity
        // and has its purchase count reset to 0.
        for(int i=0; i < m_FeaturedCardSlots.Length; i++)
        {
            string framedCardDefinitionSetting = null;
            if (SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardDefinition" + i, out framedCardDefinitionSetting))
            {
                CardDefinition todaysCard = GetPossibleCard(framedCardDefinitionSetting);
                CardDefinition nextTrick = GetNextTrick(todaysCard);
                m_TodaysCards[i] = nextTrick;
                SingletonMonoBehaviour<User>.Instance.SetSetting("FeaturedCardDefinition" + i, nextTrick.Name);
                SingletonMonoBehaviour<User>.Instance.SetSetting("FeaturedCardCount_" + i, 0);
            }
        }
        PopulateCards();
    }

    /// <summary>
    /// Finds the card in the name-sorted list of its rarity and returns the one after it, wrapping
    /// at the end, e.g. for [A, B, C] and C it returns A; if the card is no longer a candidate, the
    /// same card is returned.
    /// </summary>
    private CardDefinition GetNextTrick(CardDefinition todaysCard)
    {
        CardDefinition[] cardDefinitions = GetPossibleCards(m_AllCards, ((TrickCardDefinition)todaysCard).TrickRarity);
        for (int i = 0; i < cardDefinitions.Length; i++)
        {
            if (cardDefinitions[i].Name.Equals(todaysCard.Name))
            {
                if (i == cardDefinitions.Length - 1)
                {
                    return cardDefinitions[0];
                }
                else
                {
                    return cardDefinitions[i + 1];
                }
            }
        }
        return todaysCard;
    }

    private void PopulateCards()
    {
        // Get suitable cards
        m_AllCards = SingletonMonoBehaviour<CardManager>.Instance.GetCardsUnlockedUptoXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
        Array.Sort(m_AllCards,
        delegate (CardDefinition definition, CardDefinition cardDefinition)
        {
            return definition.Name.CompareTo(cardDefinition.Name);
        });

        m_ItemPriceLabels = new List<UICostDisplay>();
        m_ItemAmountLabels = new List<UILabel>();

        // The old tiles are removed before the new ones are created, matching the fresh label
        // lists above.
        ClearGrid();

        for (int i = 0; i < m_FeaturedCardSlots.Length; i++)
        {
            string framedCardDefinitionSetting = null;
            SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardDefinition" + i, out framedCardDefinitionSetting);
            // The tile's card comes from the stored setting, so slots whose stored name is not
            // among the unlocked cards get no tile.
            var cardDefinition = GetPossibleCard(framedCardDefinitionSetting);
            if (cardDefinition != null)
            {
                string trartyStr = ((TrickCardDefinition)cardDefinition).TrickRarity.ToString();

                // Setup the store item
                string storeItemIdentifier = $"Featured_{trartyStr}";
                var storeItem = StoreManager.instance.StoreFrontCollection.GetStoreItem("Featured", storeItemIdentifier);
                if (storeItem != null)
                {
                    var price = storeItem.Costs[0];

                    // Create UI Tile to display the item
                    GameObject tileItem = CreateTile(cardDefinition.Name);
                    CardTemplate cardInst = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(cardDefinition, true);

                    Generic.ObjectAttach(cardInst.transform, tileItem.transform);
                    Generic.ForceLayer(cardInst.gameObject, tileItem.gameObject.layer);

                    var priceLabel = tileItem.GetComponentInChildren<UICostDisplay>();
                    if (priceLabel != null)
                    {
                        m_ItemPriceLabels.Add(priceLabel);
                    }

                    var amountBar = tileItem.transform.Find("Number").GetComponentInChildren<UILabel>();
                    if (amountBar != null)
                    {
                        m_ItemAmountLabels.Add(amountBar);
                    }

                    // Sets the price for the current purchase count and disables the price once
                    // the slot is sold out.
                    if (m_TodaysCards != null)
                        InitialiseFeaturedCard(cardDefinition);

                    // Passes the loop index directly, so the label uses slot i's stock and count
                    // without a lookup.
                    UpdateLabel(cardDefinition, i);

                    var stripesObj = tileItem.transform.Find("Stripes").GetComponentInChildren<UISprite>();

                    var buyHighlight = tileItem.transform.Find("BuyButton").GetComponentInChildren<UIButton>();

                    // Clear that button
                    buyHighlight.onClick.Clear();
                    buyHighlight.onClick.Add(new EventDelegate(() =>
                    {
                        // cardDefinition is declared inside the loop, so each button's closure
                        // keeps its own card.
                        OnBuyFeaturedCard(cardDefinition);
                    }));

                }
            }
        }

        PopulationComplete();
    }

    #region Utility Methods

    /// <summary>
    /// Returns the trick cards of one rarity that can still be upgraded and are not yet fully
    /// upgraded, keeping the input order.
    /// </summary>
    private CardDefinition[] GetPossibleCards(CardDefinition[] allCards, eTrickRarity rarity)
    {
        List<CardDefinition> selectionArray = new List<CardDefinition>();
        for (int i = 0; i < allCards.Length; i++)
        {
            TrickCardDefinition cardDefinition = allCards[i] as TrickCardDefinition;
            if (cardDefinition != null &&
                cardDefinition.TrickRarity == rarity &&
                !SingletonMonoBehaviour<CardManager>.Instance.IsFullyUpgraded(cardDefinition) &&
                CardManager.IsUpgradable(cardDefinition))
            {
                selectionArray.Add(cardDefinition);
            }
        }

        return selectionArray.ToArray();
    }

    protected override void Populate()
    {
        PopulateCards();
        PopulationComplete();
    }

    protected void OnBuyFeaturedCard(CardDefinition cardDefinition)
    {
        // The card's position in m_TodaysCards gives the slot whose stock and count apply.
        int index = m_TodaysCards.IndexOf(cardDefinition);
        if (index >= 0)
        {
            int cardLimit = m_FeaturedCardSlots[index].Stock;
            int cardPurchaseCount = GetFeaturedCardCount(index);
            // For example, a stock of 3 with 1 bought leaves 2, so the purchase screen opens with
            // 2 of 3 remaining; a sold-out slot does nothing.
            if (cardLimit - cardPurchaseCount > 0)
                UISingletonScreen<FeaturedCardPurchase>.Instance.PurchaseCard(cardDefinition, cardLimit - cardPurchaseCount, cardLimit, CardDefinitionPurchased);
        }
    }

    private void CardDefinitionPurchased(CardDefinition cardDefinition, int count)
    {
        int index = m_TodaysCards.IndexOf(cardDefinition);
        if (index >= 0)
        {
            // The count grows by the number bought in this purchase, so several cards bought at
            // once are all counted against the stock.
            SingletonMonoBehaviour<User>.Instance.IncrementSetting("FeaturedCardCount_" + index, count);
            SingletonMonoBehaviour<CardManager>.Instance.AddToInventory(cardDefinition, true, count);
            InitialiseFeaturedCard(cardDefinition);

            OnFeaturedCardPurchase(cardDefinition, true);
        }
    }

    private int GetFeaturedCardCount(int i)
    {
        int count = 0;
        SingletonMonoBehaviour<User>.Instance.GetSetting("FeaturedCardCount_" + i, out count);
        return count;
    }


    #region UI LABEL MANIPULATION

    private void InitialiseFeaturedCard(CardDefinition cardDefinition)
    {
        UICostDisplay priceLabel = GetCostDisplay(cardDefinition);
        if (priceLabel)
        {
            // The slot index comes from m_TodaysCards, so the card must be one of today's cards.
            int i = m_TodaysCards.IndexOf(cardDefinition);
            int limit = m_FeaturedCardSlots[i].Stock;
            int purchased = GetFeaturedCardCount(i);
            string trartyStr = ((TrickCardDefinition)cardDefinition).TrickRarity.ToString();
            string storeItemIdentifier = $"Featured_{trartyStr}";
            var costPackage = StoreManager.instance.StoreFrontCollection.GetStoreItem("Featured", storeItemIdentifier).Costs[0] as SelnoRelClient.Welrovio.StoreItems.KudosCostPackage;
            // The price rises with each purchase: for a base of 100 kudos and 2 already bought,
            // the next costs 100 * 3 = 300.
            int price = costPackage.decryptedKudos * (purchased + 1);
            priceLabel.Initialise(price, "kudosIcon");
            // Once the purchase count reaches the slot's stock, the price display is disabled.
            if (purchased >= limit)
            {
                priceLabel.Disable();
            }
        }
        UpdateLabel(cardDefinition, -1);
    }

    private void UpdateLabel(CardDefinition cardDefinition, int index)
    {
        UILabel amountLabel = GetAmountLabel(cardDefinition);

        if (amountLabel)
        {
            // An index of -1 means the caller has no slot number, so it is looked up from today's
            // cards.
            if (index == -1)
                index = m_TodaysCards.IndexOf(cardDefinition);
            int limit = m_FeaturedCardSlots[index].Stock;
            int purchased = GetFeaturedCardCount(index);
            // Shows the remaining and total stock, e.g. a stock of 3 with 1 bought shows "2/3".
            amountLabel.text = string.Format("{0}/{1}", limit - purchased, limit);
        }
    }

    private UILabel GetAmountLabel(CardDefinition cardDefinition)
    {
        for (int i = 0; i < m_ItemAmountLabels.Count; i++)
        {
            // A label belongs to a card when the card template under the same parent has that
            // exact definition.
            var cardTemplate = m_ItemAmountLabels[i].transform.parent.GetComponentInChildren<CardTemplate>();
            if (cardTemplate && cardTemplate.Definition == cardDefinition)
            {
                return m_ItemAmountLabels[i];
            }
        }
        return null;
    }

    private UICostDisplay GetCostDisplay(CardDefinition cardDefinition)
    {
        for (int i = 0; i < m_ItemPriceLabels.Count; i++)
        {
            var cardTemplate = m_ItemPriceLabels[i].transform.parent.GetComponentInChildren<CardTemplate>();
            if (cardTemplate && cardTemplate.Definition == cardDefinition)
            {
                return m_ItemPriceLabels[i];
            }
        }
        return null;
    }

    #endregion


    private CardDefinition GetPossibleCard(string defaultName)
    {
        // Looks up a card by exact name among the unlocked cards, and returns null when none
        // matches.
        for (int i = 0; i < m_AllCards.Length; i++)
        {
            if (m_AllCards[i].Name.Equals(defaultName))
                return m_AllCards[i];
        }
        return null;
    }

    private void HideAll()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    #endregion
}
