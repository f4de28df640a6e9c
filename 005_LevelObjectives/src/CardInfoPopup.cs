/*
 * Shows one trick card's details in a singleton popup and lets the player buy its next upgrade.
 * Initialise fills the labels from CardManager and spawns a display copy of the card. It then
 * decides from IsFullyUpgraded and IsUpgradePending whether the upgrade button, delta labels and
 * progress text appear. UpgradeCard looks up the store item for the current level. When the
 * purchase callback runs, it upgrades the card through CardManager, refreshes the same labels from
 * the new level, then opens UpgradeCardPopup, whose close checks for a pending XP level. HideMenu
 * destroys the spawned card and calls the callback given to Initialise.
 */
using UnityEngine;

using FFAudio;
using FFPooledAudio;

using SelnoRelClient;
using SelnoRelClient.Store.Core;

using BrivaRo.Store;

public class CardInfoPopup : UISingletonScreen<CardInfoPopup>
{
    [SerializeField] GameObject m_PointsPerMeterObject;
    [SerializeField] GameObject m_PointsWhenLandedObject;

    [SerializeField] UILabel m_TrickNameLabel;
    [SerializeField] UILabel m_RarityLabel;
    [SerializeField] UILabel m_TrickTypeLabel;

    [SerializeField] UILabel m_LevelNumberLabel;
    [SerializeField] UILabel m_NextSkillUnlockLabel;
    [SerializeField] UILabel m_CurrentSkillUnlockLabel;
    [SerializeField] UILabel m_PointsLabel;
    [SerializeField] UILabel m_DeltaPointsLabel;
    [SerializeField] UILabel m_SkillUnlockedLabel;
    [SerializeField] UILabel m_ProgressLabel;
    [SerializeField] UILabel m_ProgressTitle;
    [SerializeField] UILabel m_XPReward;
    [SerializeField] UILabel m_KudosLabel;
    [SerializeField] UILabel m_KudosDeltaLabel;
    [SerializeField] UILabel m_PassiveKudosLabel;
    [SerializeField] UILabel m_PassiveKudosDeltaLabel;
    [SerializeField] GameObject m_KudosDisplayRoot;
    /// <summary>
    /// Colours applied to the points label: air-category cards use the first, every other category
    /// uses the second.
    /// </summary>
    [SerializeField] Color m_AirTrickColour = new Color(0.2f, 0.6f, 1.0f);
    [SerializeField] Color m_GrindTrickColour = new Color(0.8f, 0.2f, 0.8f);

    /// <summary>
    /// ColourBarsToRarity tints each sprite here with the light colour for the card's rarity.
    /// </summary>
    [SerializeField] UISprite[] m_TintableRarityObjects;
    [SerializeField] UISprite m_ProgressBar;
    [SerializeField] UISprite m_ProgressBarSprite;
    [SerializeField] UISprite m_ProgressBarSegmentSprite;
    [SerializeField] UISprite m_ProgressBarGemSprite;
    [SerializeField] UISprite m_LevelGemSprite;
    [SerializeField] Color m_ProgressBarColor = new Color(0.2f, 0.6f, 1.0f);
    [SerializeField] Color m_CanUpgradeColor = new Color(0.0f, 1.0f, 0.0f);
    [SerializeField] UICostDisplay m_CostDisplay;
    [SerializeField] UILabel m_NoUpgradeLabel;
    [SerializeField] GameObject m_UpgradeButton;
    [SerializeField] Transform m_TrickCardPosition;
    [SerializeField] float m_TrickCardScale = 1.0f;

    [SerializeField] FFPooledAudio.FFSoundMarker m_UpgradeSfx;
    [SerializeField] FFPooledAudio.FFSoundMarker m_XPLevelIncreasedAudio;
    /// <summary>
    /// Targets up to this many copies get a segment sprite named m_SegmentPrefix plus the two-digit
    /// target; larger targets hide the segment sprite.
    /// </summary>
    [SerializeField] int m_MaximumSegments = 24;
    [SerializeField] string m_SegmentPrefix;
    /// <summary>
    /// Prefixes joined with the rarity enum's name to pick the centre-gem and level-gem sprites,
    /// for example m_LevelGemPrefix followed by "Rare".
    /// </summary>
    [SerializeField] string m_CenterGemPrefix;
    [SerializeField] string m_LevelGemPrefix;

    [SerializeField] UILabel m_DescriptionTitle;
    [SerializeField] UILabel m_DescriptionText;

    /// <summary>
    /// State of the shown card. Initialise sets the definition and the cached upgrade level, and
    /// the purchase callback refreshes the level, so the Update methods read the level the labels
    /// should show.
    /// </summary>
    TrickCardDefinition m_TrickCardDefinition;
    CardTemplate m_TrickCardInstance;
    System.Action m_NotifyParentOnClose;
    /// <summary>
    /// Last shown value and next-level increase for points, signature kudos and passive kudos; each
    /// Update method overwrites its own pair.
    /// </summary>
    float m_CurrentPoints;
    float m_DeltaPoints;
    float m_CurrentKudos;
    float m_DeltaKudos;
    float m_CurrentPassiveKudos;
    float m_DeltaPassiveKudos;
    int m_RequiredCardsForLevel;
    int m_InventoryUpgradeLevel;

    /// <summary>
    /// The screen is named after its GameObject.
    /// </summary>
    protected override string m_ScreenName
    {
        get { return name; }
    }

    /// <summary>
    /// The callback runs when the screen is closed. A card instance is spawned on each call, and
    /// HideMenu destroys it, so each Initialise should be paired with one HideMenu.
    /// </summary>
    public void Initialise(TrickCardDefinition a_TrickCard, System.Action notifyParentOnClose)
    {
        // Stored first because the Update helpers and the IsUpgradePending and IsFullyUpgraded
        // checks below all read m_TrickCardDefinition.
        m_NotifyParentOnClose = notifyParentOnClose;
        m_TrickCardDefinition = a_TrickCard;
        m_RarityLabel.text = m_TrickCardDefinition.TrickRarity.ToString();
        m_TrickTypeLabel.text = m_TrickCardDefinition.TrickData.Type.ToString();

        int UpgradeLevel = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(a_TrickCard);
        m_InventoryUpgradeLevel = UpgradeLevel;
        
        // Level info for this rarity at the owned level supplies both the XP reward text and the
        // copy target that UpdateProgress shows.
        var cls = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(a_TrickCard.TrickRarity, UpgradeLevel);

        m_XPReward.text = (cls.XPPointsGiven) + "XP";

        var kulevelinfo = SingletonMonoBehaviour<CardManager>.Instance.GetKudosUpgradeInfo(m_TrickCardDefinition.TrickRarity, UpgradeLevel);
        float kudos = kulevelinfo.Value.KudosPerSecond;
        // For signature cards, UpdateKudosInfo later replaces this text with the value at the
        // owned level; for other cards it hides m_KudosDisplayRoot.
        if (a_TrickCard.TrickData.Type == TrickData.TrickType.Air)
        {
            m_KudosLabel.text = a_TrickCard.GetAerialSignatureKudos().ToString();
        }
        else
        {
            m_KudosLabel.text = a_TrickCard.GetGrindSignatureKudos().ToString();
        }

        // The name and description labels are optional; each is filled only when assigned.
        if (m_TrickNameLabel)
        {
            m_TrickNameLabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(a_TrickCard.CardText);
        }

        // Levels are zero-based in CardManager and one-based on screen, so inventory level 0 is
        // shown as "1".
        m_LevelNumberLabel.text = (UpgradeLevel + 1).ToString();

        // The sprite name is the prefix followed by the rarity enum's name.
        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_LevelGemSprite, m_LevelGemPrefix + m_TrickCardDefinition.TrickRarity.ToString());

        if (m_DescriptionTitle)
        {
            m_DescriptionTitle.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_TrickCardDefinition.CardText);
        }
        if (m_DescriptionText)
        {
            m_DescriptionText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_TrickCardDefinition.CardDescription);
        }

        // A fresh card view is spawned on each call; HideMenu destroys it.
        m_TrickCardInstance = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(a_TrickCard, true);

        // Parented under the anchor and moved to the anchor's layer, so the card is culled and
        // drawn like the rest of the popup rather than by its prefab's own layer.
        Generic.ObjectAttach(m_TrickCardInstance.transform, m_TrickCardPosition.transform);
        Generic.ForceLayer(m_TrickCardInstance.gameObject, m_TrickCardPosition.gameObject.layer);

        // Runs after m_TrickCardDefinition is set, because it counts the held copies of that card.
        UpdateProgress(cls);
        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ProgressBarGemSprite, m_CenterGemPrefix + m_TrickCardDefinition.TrickRarity.ToString());

        // These run after m_InventoryUpgradeLevel is cached, since they read it for current and
        // next-level values.
        UpdatePointsInfo();
        UpdateKudosInfo();
        ColourBarsToRarity();

        m_XPReward.gameObject.SetActive(true);

        // The button appears only when the card is below max level and has an upgrade pending; the
        // same test gates the delta labels in UpdatePointsInfo and UpdateKudosInfo.
        if (!IsFullyUpgraded() && IsUpgradePending())
        {
            m_UpgradeButton.SetActive(true);
            m_NoUpgradeLabel.gameObject.SetActive(false);
			m_ProgressLabel.gameObject.SetActive(true);
			m_ProgressTitle.gameObject.SetActive(true);

			// Invoke calls by method name string, so renaming PlayProgressBarSound breaks this
			// without a compile error.
			Invoke("PlayProgressBarSound", 0.1f);
        }
        else
        {
            m_UpgradeButton.SetActive(false);
            m_NoUpgradeLabel.gameObject.SetActive(true);
            if (IsFullyUpgraded())
            {
                // The label text is a localisation key. At max level the progress count is hidden,
                // while the not-pending case keeps it visible so the held copies against the
                // target still show.
                m_NoUpgradeLabel.text = "$.Progress.Card.MaxUpgraded";
                m_ProgressLabel.gameObject.SetActive(false);
                m_ProgressTitle.gameObject.SetActive(false);
            }
            else
            {
                m_NoUpgradeLabel.text = "$.Progress.Card.UpgradeNotPending";
                m_ProgressLabel.gameObject.SetActive(true);
                m_ProgressTitle.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the copies held against the target of the next level: the label, the bar and its
    /// segments.
    /// </summary>
    void UpdateProgress(CardManager.CardLevelInfo cls)
    {
        m_ProgressLabel.text = string.Format("{0} / {1}", SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_TrickCardDefinition), cls.NextUpgradeTargetCards);
        m_RequiredCardsForLevel = cls.NextUpgradeTargetCards;

        // Fill is held copies divided by the target: 4 held against a target of 10 gives 0.4.
        m_ProgressBar.fillAmount = (1.0f / cls.NextUpgradeTargetCards) * SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_TrickCardDefinition);
        if (cls.NextUpgradeTargetCards <= m_MaximumSegments)
        {
            // The sprite name is the prefix plus the target padded to two digits, so a target of 8
            // selects m_SegmentPrefix + "08".
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ProgressBarSegmentSprite, m_SegmentPrefix + cls.NextUpgradeTargetCards.ToString("00"));
        }
        else
        {
            m_ProgressBarSegmentSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passes the first store cost of the next upgrade to the cost display, or null when there is
    /// none.
    /// </summary>
    void UpdateCostDisplay()
    {
        m_CostDisplay.Initialise(GetUpgradeCost());
    }

    void UpdatePointsInfo()
    {
        // The points display is optional; when m_PointsLabel is unassigned nothing here runs and
        // the cached points stay unchanged.
        if (m_PointsLabel != null)
        {
            m_PointsLabel.enabled = true;
            // Hidden first so that, when this reruns after an upgrade, an old delta does not stay
            // visible once no further upgrade is pending.
            m_DeltaPointsLabel.gameObject.SetActive(false);

            // Air-category cards show GetImmediatePoints with the when-landed object; every other
            // category shows GetPointsPerMeter with the per-meter object.
            if (m_TrickCardDefinition.LoadoutCategory == eLoadoutCategory.Air)
            {
                m_PointsPerMeterObject.SetActive(false);
                m_PointsWhenLandedObject.SetActive(true);
                m_CurrentPoints = m_TrickCardDefinition.GetImmediatePoints(m_InventoryUpgradeLevel);
                m_PointsLabel.text = m_CurrentPoints.ToString();
                m_PointsLabel.color = m_AirTrickColour;

                if (!IsFullyUpgraded() && IsUpgradePending())
                {
                    // The delta is next level minus current, so 150 at the next level against 120
                    // now shows "(+30)".
                    m_DeltaPoints = m_TrickCardDefinition.GetImmediatePoints(m_InventoryUpgradeLevel + 1) - m_TrickCardDefinition.GetImmediatePoints(m_InventoryUpgradeLevel);
                    m_DeltaPointsLabel.text = string.Format("(+{0})", m_DeltaPoints);
                    m_DeltaPointsLabel.gameObject.SetActive(true);
                }
            }
            else
            {
                m_PointsPerMeterObject.SetActive(true);
                m_PointsWhenLandedObject.SetActive(false);
                m_CurrentPoints = m_TrickCardDefinition.GetPointsPerMeter(m_InventoryUpgradeLevel);
                m_PointsLabel.text = m_CurrentPoints.ToString();
                m_PointsLabel.color = m_GrindTrickColour;
                if (!IsFullyUpgraded() && IsUpgradePending())
                {
                    m_DeltaPoints = m_TrickCardDefinition.GetPointsPerMeter(m_InventoryUpgradeLevel + 1) - m_TrickCardDefinition.GetPointsPerMeter(m_InventoryUpgradeLevel);
                    m_DeltaPointsLabel.text = string.Format("(+{0})", m_DeltaPoints);
                    m_DeltaPointsLabel.gameObject.SetActive(true);
                }
            }
        }
    }

    void UpdateKudosInfo()
    {
        // Both delta labels start hidden and are shown only when an upgrade is pending, so a rerun
        // after an upgrade clears stale deltas.
        m_PassiveKudosDeltaLabel.gameObject.SetActive(false);
        m_KudosDeltaLabel.gameObject.SetActive(false);

        // Passive kudos is shown for every card, signature or not.
        m_CurrentPassiveKudos = m_TrickCardDefinition.GetKudosPerSecond(m_TrickCardDefinition.TrickRarity, m_InventoryUpgradeLevel);
        m_PassiveKudosLabel.text = m_CurrentPassiveKudos.ToString();

        if (!IsFullyUpgraded() && IsUpgradePending())
        {
            m_DeltaPassiveKudos = m_TrickCardDefinition.GetKudosPerSecond(m_TrickCardDefinition.TrickRarity, m_InventoryUpgradeLevel + 1) -
                m_TrickCardDefinition.GetKudosPerSecond(m_TrickCardDefinition.TrickRarity, m_InventoryUpgradeLevel);
            m_PassiveKudosDeltaLabel.text = string.Format("(+{0})", m_DeltaPassiveKudos);
            m_PassiveKudosDeltaLabel.gameObject.SetActive(true);
        }

        // Signature kudos is computed only for signature cards. The type test uses TrickData.Type,
        // not LoadoutCategory as UpdatePointsInfo does. A signature card of neither Air nor Grind
        // type keeps the kudos values from an earlier call, which are zero on the first.
        if (m_TrickCardDefinition.Signature)
        {
            if (m_TrickCardDefinition.TrickData.Type == TrickData.TrickType.Air)
            {
                m_CurrentKudos = m_TrickCardDefinition.GetAerialSignatureKudos(m_InventoryUpgradeLevel);
                m_DeltaKudos = m_TrickCardDefinition.GetAerialSignatureKudos(m_InventoryUpgradeLevel + 1) - m_CurrentKudos;
            }
            else if (m_TrickCardDefinition.TrickData.Type == TrickData.TrickType.Grind)
            {
                m_CurrentKudos = m_TrickCardDefinition.GetGrindSignatureKudos(m_InventoryUpgradeLevel);
                m_DeltaKudos = m_TrickCardDefinition.GetGrindSignatureKudos(m_InventoryUpgradeLevel + 1) - m_CurrentKudos;
            }
            m_KudosLabel.text = m_CurrentKudos.ToString();

            if (!IsFullyUpgraded() && IsUpgradePending())
            {
                m_KudosDeltaLabel.text = string.Format("(+{0})", m_DeltaKudos);
                m_KudosDeltaLabel.gameObject.SetActive(true);
            }
        }

        // Non-signature cards hide the whole signature kudos block.
        m_KudosDisplayRoot.SetActive(m_TrickCardDefinition.Signature);
    }

    /// <summary>
    /// Both checks ask CardManager on each call rather than caching, so they reflect an upgrade as
    /// soon as CardManager.UpgradeCard returns.
    /// </summary>
    bool IsUpgradePending()
    {
        return SingletonMonoBehaviour<CardManager>.Instance.IsUpgradePending(m_TrickCardDefinition);
    }

    bool IsFullyUpgraded()
    {
        return SingletonMonoBehaviour<CardManager>.Instance.IsFullyUpgraded(m_TrickCardDefinition);
    }

    /// <summary>
    /// Returns the first cost of the upgrade store item, or null when there is no item or the item
    /// lists no costs.
    /// </summary>
    public StoreCostPackage GetUpgradeCost()
    {
        StoreItem UpgradeStoreItem = GetUpgradeStoreItem();
        if (UpgradeStoreItem != null && UpgradeStoreItem.Costs.Length > 0)
        {
            return UpgradeStoreItem.Costs[0];
        }
        else
        {
            return null;
        }
    }

    public StoreItem GetUpgradeStoreItem()
    {
        // The level is read from CardManager, not from the cached field, so this uses the level at
        // the time of the call. Past the max level no item is returned; at or below it, the store
        // item id comes from that level's NextUpgradeCostStoreId.
        int UpgradeLevel = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_TrickCardDefinition);
        if (UpgradeLevel <= SingletonMonoBehaviour<CardManager>.Instance.GetMaxUpgradeLevel(m_TrickCardDefinition))
        {
            var cls = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(m_TrickCardDefinition.TrickRarity, UpgradeLevel);
            return StoreManager.instance.StoreFrontCollection.GetStoreItem(cls.NextUpgradeCostStoreId);
        }
        else
        {
            return null;
        }
    }

    public void UpgradeCard()
    {
        // The item is fetched before the purchase, for the level the card has now.
        var item = GetUpgradeStoreItem();
        // Copied into a local that the purchase callback captures, so the callback upgrades the
        // card shown when the purchase began even if the popup is re-initialised meanwhile.
        var trickCardDef = m_TrickCardDefinition;
        
        if (trickCardDef == null)
        {
            Debug.LogError("Failed to Upgrade : TrickCardDef is null! : " + name, this);
            return;
        }

        // Every state change happens inside this callback, so the popup changes only when the
        // store invokes it.
        StoreManager.instance.PurchaseAtUITransform(null, item,
            itm
            =>
            {
                Debug.Log("Purchased Success, Do Transaction ...");
                // The upgrade spends the copies and credits the level's XP.
                SingletonMonoBehaviour<CardManager>.Instance.UpgradeCard(trickCardDef);

                // The cached level is refreshed before the label updates, so they read the new
                // level, the progress shows the copies left against the next level's target, and
                // the button shows only while a further upgrade is pending.
                m_InventoryUpgradeLevel = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(trickCardDef);
                m_LevelNumberLabel.text = (m_InventoryUpgradeLevel + 1).ToString();
                UpdateProgress(SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(trickCardDef.TrickRarity, m_InventoryUpgradeLevel));
                m_UpgradeButton.SetActive(!IsFullyUpgraded() && IsUpgradePending());

                // update point and kudos info
                UpdatePointsInfo();
                UpdateKudosInfo();

                // The upgrade popup starts its coroutine, so it is shown before it is initialised;
                // once it closes, a pending XP level-up is shown.
                UISingletonScreen<UpgradeCardPopup>.Instance.ShowMenu();
                UISingletonScreen<UpgradeCardPopup>.Instance.Initialise(trickCardDef, NotifyXPIfLevelledUp);
            }, null);
    }

    /// <summary>
    /// Called by name through Invoke in Initialise.
    /// </summary>
    void PlayProgressBarSound()
    {
        m_UpgradeSfx.Play(null);
    }

    void NotifyXPIfLevelledUp()
    {
        // Plays the level-up sound when one is assigned, advances the XP level, then shows the
        // level-up popup; nothing happens when no level-up is pending.
        if (SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.LevelUpPending())
        {
            if (m_XPLevelIncreasedAudio != null)
            {
                m_XPLevelIncreasedAudio.Play(null);
            }
            SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.IncrementLevel();
            UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
        }
    }

    /// <summary>
    /// The callback is invoked without a null check, so Initialise must receive a non-null one.
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();
        Destroy(m_TrickCardInstance.gameObject);
        m_NotifyParentOnClose();
    }

    /// <summary>
    /// Maps the rarity to its light colour from RarityColourManager, with white for any rarity
    /// outside the five listed. The same colour then tints every sprite in m_TintableRarityObjects.
    /// </summary>
    void ColourBarsToRarity()
    {
        Color colour;
        switch (m_TrickCardDefinition.TrickRarity)
        {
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

        for (int i = 0; i < m_TintableRarityObjects.Length; ++i)
        {
            m_TintableRarityObjects[i].color = colour;
        }
    }
}
