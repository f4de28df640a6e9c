/*
 * Shows one trick card inside a framed slot. ShowCard asks the CardManager singleton for a card
 * template, parents it under the card panel, applies a display state and then refreshes the
 * overlay. UpdateOverlay reapplies the stored state and redraws the upgrade progress bar and the
 * points label from CardManager data, so call it again whenever inventory or upgrade data changes.
 * The state chooses the highlight shape, the foreground darkening, the unowned lock panel and
 * whether the child BoxCollider2Ds take input. Buttons stay hidden until ShowButtons is called,
 * and taps reach listeners through three events; the upgrade path goes through the card info
 * popup.
 */
using UnityEngine;

public class CardContainer : MonoBehaviour {

    /// <summary>
    /// Unowned is the only state that also turns off the child colliders, so an unowned card cannot
    /// be tapped.
    /// </summary>
    public enum eState { Normal, Highlighted, Disabled, Unowned }
    public delegate void ContainerEvent(CardContainer container);

	[UnityEngine.SerializeField][UnityEngine.Header("Colours")]
	private Color m_NormalColor = new Color(0.2f,0.6f,1.0f);
	[UnityEngine.SerializeField]
	private Color m_HighlightedColor = new Color(1.0f, 0.8f, 0.2f);
	[UnityEngine.SerializeField]
	private Color m_DisabledColor = new Color(0.4f, 0.4f, 0.4f);
	[UnityEngine.SerializeField]
	private float m_UnownedDarkness = 0.1f;

	[UnityEngine.SerializeField]
	private UIWidget m_CardPanel;
	[UnityEngine.SerializeField]
	private UIPanel m_OverlayPanel;
    [UnityEngine.SerializeField]
    private Transform m_ProgressBarAnchor;
	[UnityEngine.SerializeField]
	private UISprite m_ProgressBar;
	[UnityEngine.SerializeField][UnityEngine.Header("Labels")]
	private UILabel m_NameLabel;
	[UnityEngine.SerializeField]
	private UILabel m_LevelLabel;
    [UnityEngine.SerializeField]
    private UILabel m_PointsLabel;
    [UnityEngine.SerializeField]
    private UILabel m_PointsUnitLabel;

	[UnityEngine.SerializeField][UnityEngine.Header("Sprites")]
	private UISprite m_ProgressBarSprite;
    [UnityEngine.SerializeField]
    private UISprite m_ProgressBarSegmentSprite;
	[UnityEngine.SerializeField]
	private UISprite m_ProgressBarRaritySprite;
	[UnityEngine.SerializeField]
	private UISprite m_UpgradeBarSprite;
	[UnityEngine.SerializeField]
	private UISprite m_UpgradeIconSprite;
    [UnityEngine.SerializeField]
    private Color m_AirTrickColour = new Color(0.2f, 0.6f, 1.0f);
    [UnityEngine.SerializeField]
    private Color m_GrindTrickColour = new Color(0.8f, 0.2f, 0.8f);

	[UnityEngine.SerializeField][UnityEngine.Header("Rarity Sprites")]
	private UISprite[] m_TintableRarityObjects;

	[UnityEngine.SerializeField]
	private UITable m_ButtonTable;
	[UnityEngine.SerializeField]
	private UICostDisplay m_UpgradeButton;
	[UnityEngine.SerializeField]
	private UIButton m_InfoButton;
	[UnityEngine.SerializeField]
	private UIButton m_UseButton;

	[UnityEngine.SerializeField]
	private GameObject m_CardsIcon;
	[UnityEngine.SerializeField]
	private GameObject m_ArrowIcon;
	[UnityEngine.SerializeField]
	private GameObject m_UnownedPanel;
	[UnityEngine.SerializeField]
	private UILabel m_UnownedLabel;
	[UnityEngine.SerializeField]
	public GameObject m_CircleHighlight;
	[UnityEngine.SerializeField]
	public GameObject m_SquareHighlight;
    [UnityEngine.SerializeField]
    public GameObject m_DiamondHighlight;

	[UnityEngine.SerializeField][UnityEngine.Header("Tween")]
	private TweenGroupController m_TweenGroupController;
	[UnityEngine.SerializeField][UnityEngine.Space]
    private FFPooledAudio.FFSoundMarker m_UpgradeSfx;

	[UnityEngine.SerializeField]
	private string m_SegmentPrefix;
	[UnityEngine.SerializeField]
	private string m_RarityGemPrefix;

	[UnityEngine.SerializeField]
	private eState m_State;
	/// <summary>
	/// The setter skips SetState when the value is unchanged; UpdateOverlay calls SetState directly
	/// so the current state is still applied to a newly spawned template.
	/// </summary>
	public eState State { get { return m_State; } set { if (value != m_State) { SetState(value); } } }

	[UnityEngine.SerializeField][UnityEngine.Header("Reveal Effects")]
	private Animator m_RevealAnimator;
	[UnityEngine.SerializeField]
	private string m_RevealAnimatorTrigger;
	[UnityEngine.SerializeField]
	private UITweener m_RevealTweenEffect;
	[UnityEngine.SerializeField]
	private GameObject m_RevealParticleEffect;
    [UnityEngine.SerializeField]
    private int m_MaximumSegments = 24;

	//////////////

    private bool m_CardInInventory;
    /// <summary>
    /// Filled lazily on the first SetState call, or again while the array is empty.
    /// </summary>
    private BoxCollider2D[] m_Colliders;
    private TrickCardDefinition m_CardDefinition;
    private CardTemplate m_CardTemplate;
    public TrickCardDefinition CardDefinition { get { return m_CardDefinition; } }

    private ContainerEvent m_OnTappedUse;
    /// <summary>
    /// The events wrap private delegate fields, which are null while nobody listens, so every
    /// invoker checks for null first.
    /// </summary>
    public event ContainerEvent OnTappedUse { add { m_OnTappedUse += value; } remove { m_OnTappedUse -= value; } }

    private ContainerEvent m_OnTappedCard;
    public event ContainerEvent OnTappedCard { add { m_OnTappedCard += value; } remove { m_OnTappedCard -= value; } }

    private ContainerEvent m_OnCardUpgraded;
    public event ContainerEvent OnCardUpgraded { add { m_OnCardUpgraded += value; } remove { m_OnCardUpgraded -= value; } }

	/// <summary>
	/// The anchor is placed only here, from whichever definition ShowCard assigned before Start
	/// ran; later ShowCard calls do not move it.
	/// </summary>
	private void Start()
	{
		HideButtons();

		if (m_CardDefinition)
		{
			m_ProgressBarAnchor.transform.localPosition = m_CardDefinition.ProgressBarTransform.Position;
			m_ProgressBarAnchor.transform.localRotation = Quaternion.Euler(m_CardDefinition.ProgressBarTransform.Rotation);
			m_ProgressBarAnchor.transform.localScale = m_CardDefinition.ProgressBarTransform.Scale;
		}
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Replaces any template already shown. The state is set before UpdateOverlay, and
	/// UpdateOverlay applies it again, so the new template gets the state even when the setter
	/// skipped an unchanged value.
	/// </summary>
	public void ShowCard(TrickCardDefinition definition, bool cardInInventory, bool showButtons, eState state = eState.Normal)
	{
		if (m_CardTemplate != null)
		{
			// Destroying the old template keeps only one card visible under the panel.
			Object.Destroy(m_CardTemplate.gameObject);
			m_CardTemplate = null;
		}

        m_CardDefinition = definition;
		m_CardInInventory = cardInInventory;
        m_CardTemplate = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(m_CardDefinition, true);
		if (m_CardTemplate)
		{
			var widget = m_CardTemplate.GetComponent<UIWidget>();
			if (widget)
			{
				// Raises the template's NGUI draw depth by one so it sorts above widgets at its
				// old depth.
				widget.depth += 1;
			}

			Generic.ObjectAttach(m_CardTemplate.transform, m_CardPanel.transform);
			m_CardTemplate.transform.localScale = Vector3.one;

			if (m_NameLabel)
			{
				m_NameLabel.text = m_CardTemplate.Definition.Name;
			}
		}

		// Ensure the overlay panel is set to the correct state
		m_OverlayPanel.gameObject.SetActive(true);

		State = state;

		UpdateOverlay();

		// Buttons always start hidden after a card is shown; the owner calls ShowButtons to reveal
		// them.
		HideButtons();
	}

	/// <summary>
	/// Hides the whole bar for cards that cannot be upgraded or are unowned. Otherwise it tints the
	/// rarity sprites, writes the level, fills the bar and picks the segment and gem sprites.
	/// </summary>
	private void UpdateUpgradeStatus()
	{
		if(!CardManager.IsUpgradable(m_CardDefinition) || State == eState.Unowned)
		{
			m_ProgressBarAnchor.gameObject.SetActive(false);
			return;
		}
		m_ProgressBarAnchor.gameObject.SetActive(true);
		UpdateUpgradeRarityColour();

		int level = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_CardDefinition);
		// The stored level starts at zero, so level 0 is shown as "1".
		m_LevelLabel.text = (level + 1).ToString();
		CardManager.CardLevelInfo cardLevelInfo = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(m_CardDefinition.TrickRarity, level);
        {
			// The fill is owned quantity divided by the target, for example 3 cards toward a
			// target of 10 gives 0.3.
			m_ProgressBar.fillAmount = 1.0f / cardLevelInfo.NextUpgradeTargetCards * SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_CardDefinition);
        }

        //Segments
        {
            // Counts up to m_MaximumSegments use a sprite that has one segment per required card.
            if(cardLevelInfo.NextUpgradeTargetCards <= m_MaximumSegments)
            {
                SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ProgressBarSegmentSprite, m_SegmentPrefix + cardLevelInfo.NextUpgradeTargetCards.ToString());
            }
            else
            {
                m_ProgressBarSegmentSprite.gameObject.SetActive(false);
            }

        }

		SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ProgressBarRaritySprite, m_RarityGemPrefix + m_CardDefinition.TrickRarity.ToString());

		// A fully upgraded card shows neither the bar nor the upgrade icon.
		if(IsFullyUpgraded())
		{
			m_ProgressBar.gameObject.SetActive(false);
			m_UpgradeIconSprite.gameObject.SetActive(false);
		}
		else
		{
			bool hasUpgradesPending = (IsUpgradePending());

			m_ProgressBar.gameObject.SetActive(true);
			// The upgrade icon is updated only when both progress sprites are assigned, and it
			// appears only while an upgrade is pending.
			if (m_ProgressBarSprite != null && m_UpgradeBarSprite != null)
			{
				m_UpgradeIconSprite.gameObject.SetActive(hasUpgradesPending);
			}
		}
	}

    /// <summary>
    /// Air tricks show immediate points, and every other trick type shows points per metre with the
    /// unit label. While an upgrade is pending it adds the gain at the next level, so 100 now and
    /// 120 next gives "100 (+20)".
    /// </summary>
    private void UpdatePointsLabel()
    {
        var card = m_CardDefinition;
        if (card == null)
        {
            return;
        }
        var level = card.GetUpgradeLevel();

        if(m_PointsLabel != null && card && card.TrickData)
        {
            if (IsUpgradePending())
            {
                if(card.TrickData.Type == TrickData.TrickType.Air)
                {
                    m_PointsLabel.text = string.Format("{0} (+{1})", card.GetImmediatePoints(), card.GetImmediatePoints(level + 1) - card.GetImmediatePoints());
                    m_PointsUnitLabel.enabled = false;
                    m_PointsLabel.color = m_AirTrickColour;
                }
                else
                {
                    m_PointsLabel.text = string.Format("{0} (+{1})", card.GetPointsPerMeter(), card.GetPointsPerMeter(level + 1) - card.GetPointsPerMeter());
                    m_PointsUnitLabel.enabled = true;
                    m_PointsUnitLabel.color = m_GrindTrickColour;
                    m_PointsLabel.color = m_GrindTrickColour;
                }
            }
            else
            {
                if (card.TrickData.Type == TrickData.TrickType.Air)
                {
                    m_PointsLabel.text = string.Format("{0}", card.GetImmediatePoints());
                    m_PointsUnitLabel.enabled = false;
                    m_PointsLabel.color = m_AirTrickColour;
                }
                else
                {
                    m_PointsLabel.text = string.Format("{0}", card.GetPointsPerMeter());
                    m_PointsUnitLabel.enabled = true;
                    m_PointsUnitLabel.color = m_GrindTrickColour;
                    m_PointsLabel.color = m_GrindTrickColour;
                }
            }
        }
    }

    /// <summary>
    /// Picks the highlight on the template by loadout category: a circle for Air, a diamond for
    /// Grind and a square for anything else. It needs m_CardTemplate to be set, which SetState
    /// checks before calling it.
    /// </summary>
    private void SetHighlight(bool on)
    {
		var cardDef = m_CardDefinition;

		if (cardDef.LoadoutCategory == eLoadoutCategory.Air)
		{
			m_CardTemplate.m_CircleHighlight.SetActive(on);
		}
        else if (cardDef.LoadoutCategory == eLoadoutCategory.Grind)
        {
            m_CardTemplate.m_DiamondHighlight.SetActive(on);
        }
        else
        {
			m_CardTemplate.m_SquareHighlight.SetActive(on);
		}
    }

    /// <summary>
    /// Template visuals change only when a template exists, but the collider toggle and the stored
    /// state apply every time. Highlighted only turns the highlight on and keeps the other visuals
    /// of the previous state.
    /// </summary>
    private void SetState(eState state)
    {
		if(m_CardTemplate)
		{
			switch (state)
			{
				case eState.Normal:
					m_UnownedPanel.SetActive(false);
					// Normal is the only state that returns the foreground to white after Unowned
					// darkened it.
					m_CardTemplate.m_ForegroundSprite.color = Color.white;

					if(m_CardTemplate.m_SignatureOverlay != null)
					{
						m_CardTemplate.m_SignatureOverlay.SetActive(true);
					}

					SetHighlight(false);

					HideButtons();
					break;

				case eState.Highlighted:
					SetHighlight(true);
					break;

				case eState.Disabled:
					SetHighlight(false);

					if(m_CardTemplate.m_SignatureOverlay != null)
					{
						m_CardTemplate.m_SignatureOverlay.SetActive(false);
					}
					break;

				case eState.Unowned:
					SetHighlight(false);

					// Make them darker
					m_CardTemplate.m_ForegroundSprite.color = Color.HSVToRGB(0.0f, 0.0f, m_UnownedDarkness);

					if (m_CardTemplate.m_SignatureOverlay != null)
					{
						m_CardTemplate.m_SignatureOverlay.SetActive(false);
					}

					m_UnownedPanel.SetActive(true);


					// When the player's current XP level is below the minimum level of the card's
					// pack, the label reads "LEVEL n". Otherwise the label is hidden.
					int requiredLevel = SingletonMonoBehaviour<CardManager>.Instance.FindCardPackMinimumXPLevel(m_CardDefinition);
					if(requiredLevel > SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel)
					{
						m_UnownedLabel.text = string.Format("LEVEL {0}", requiredLevel);
					}
					else
					{
                        m_UnownedLabel.gameObject.SetActive(false);
					}
					break;

			}
		}

		// The collider lookup runs lazily, so colliders under the template only need to exist by
		// the first state change.
		if (m_Colliders == null || m_Colliders.Length == 0)
		{
			m_Colliders = GetComponentsInChildren<BoxCollider2D>();
		}

		// Disable/Enable colliders
		if(m_Colliders != null && m_Colliders.Length > 0)
		{
			for (int i = 0; i < m_Colliders.Length; i++)
			{
				m_Colliders[i].enabled = (state != eState.Unowned);
			}
		}

        // m_State is stored last, after the visuals and colliders are updated.
        m_State = state;


	}

	/// <summary>
	/// Reapplies the stored state, then redraws the progress bar and the points label; call it
	/// after upgrade or inventory changes.
	/// </summary>
	public void UpdateOverlay()
	{
		SetState(m_State);

		UpdateUpgradeStatus();

        UpdatePointsLabel();
	}

    /// <summary>
    /// Use shows only for cards in the inventory. Upgrade shows only when an upgrade is pending and
    /// the card is not fully upgraded. Info shows only when trick data exists and Upgrade is
    /// hidden, so Upgrade and Info are never shown together.
    /// </summary>
    public void ShowButtons()
    {
        if(m_UseButton)
        {
            m_UseButton.gameObject.SetActive(m_CardInInventory);
        }

        // The cost display is initialised even when the upgrade button ends up hidden;
        // GetUpgradeCost may pass null.
        m_UpgradeButton.Initialise(GetUpgradeCost());

        if(IsUpgradePending())
        {
            m_UpgradeButton.gameObject.SetActive(true);

            if(IsFullyUpgraded())
            {
                m_UpgradeButton.gameObject.SetActive(false);
            }
        }
        else
        {
            m_UpgradeButton.gameObject.SetActive(false);
        }

        m_InfoButton.gameObject.SetActive(m_CardDefinition.TrickData != null && !m_UpgradeButton.gameObject.activeSelf);

        if(m_ButtonTable)
        {
            // Makes the table lay out its children again after their visibility changed.
            m_ButtonTable.Reposition();
        }
    }

    /// <summary>
    /// Each button is null-checked, so this can run before the references are assigned.
    /// </summary>
    public void HideButtons()
    {
        if (m_UseButton)
        {
            m_UseButton.gameObject.SetActive(false);
        }

        if (m_UpgradeButton)
        {
            m_UpgradeButton.gameObject.SetActive(false);
        }

        if (m_InfoButton)
        {
            m_InfoButton.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Maps the card's rarity to the light colour of the RarityColourManager singleton, or white
	/// for any other value, and applies it to every tintable rarity sprite.
	/// </summary>
	private void UpdateUpgradeRarityColour()
	{
		Color neutralColour;
		switch (m_CardDefinition.TrickRarity)
		{
			case eTrickRarity.Common:
				neutralColour = SingletonMonoBehaviour<RarityColourManager>.Instance.CommonColours.LightColour;
				break;
			case eTrickRarity.Uncommon:
				neutralColour = SingletonMonoBehaviour<RarityColourManager>.Instance.UncommonColours.LightColour;
				break;
			case eTrickRarity.Rare:
				neutralColour = SingletonMonoBehaviour<RarityColourManager>.Instance.RareColours.LightColour;
				break;
			case eTrickRarity.Epic:
				neutralColour = SingletonMonoBehaviour<RarityColourManager>.Instance.EpicColours.LightColour;
				break;
			case eTrickRarity.Legendary:
				neutralColour = SingletonMonoBehaviour<RarityColourManager>.Instance.LegendaryColours.LightColour;
				break;
			default:
				neutralColour = Color.white;
				break;
		}

		for (int i = 0; i < m_TintableRarityObjects.Length; i++)
		{
			m_TintableRarityObjects[i].color = neutralColour;
		}
	}

    private void Update()
    {
    }

    /// <summary>
    /// Looks up the store item for the next upgrade cost at the card's current level. It returns
    /// null only when the level is above the maximum, because a level equal to the maximum still
    /// gets an item.
    /// </summary>
    public SelnoRelClient.Store.Core.StoreItem GetCardUpgradeStoreItem()
    {
        int level = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_CardDefinition);
        if (level <= SingletonMonoBehaviour<CardManager>.Instance.GetMaxUpgradeLevel(m_CardDefinition))
        {
            var levelInfo = SingletonMonoBehaviour<CardManager>.Instance.GetCardLevelInfo(m_CardDefinition.TrickRarity, level);
            return StoreManager.instance.StoreFrontCollection.GetStoreItem(levelInfo.NextUpgradeCostStoreId);
        }
        return null;
    }

    /// <summary>
    /// Only the first cost package is used. Null comes back when there is no store item or it lists
    /// no costs.
    /// </summary>
    public SelnoRelClient.Store.Core.StoreCostPackage GetUpgradeCost()
    {
        var storeItem = GetCardUpgradeStoreItem();
        if (storeItem != null && storeItem.Costs.Length > 0)
        {
            return storeItem.Costs[0];
        }
        return null;
    }

    private bool IsUpgradePending()
    {
        return SingletonMonoBehaviour<CardManager>.Instance.IsUpgradePending(m_CardDefinition);
    }

    private bool IsFullyUpgraded()
    {
        return SingletonMonoBehaviour<CardManager>.Instance.IsFullyUpgraded(m_CardDefinition);
    }

    private bool CanUpgradeCardPack()
    {
        return CardManager.IsUpgradable(m_CardDefinition);
    }

    /// <summary>
    /// ContextMenu lets this be run from the inspector for testing.
    /// </summary>
    [ContextMenu("Tapped Use")]
	public void TappedUse()
	{
        if(m_OnTappedUse != null)
        {
            m_OnTappedUse(this);
        }
	}

    /// <summary>
    /// Upgrading goes through the info popup, which reports a finished upgrade back through
    /// Event_UpgradeCardTapped.
    /// </summary>
    [ContextMenu("Tapped Upgrade")]
    public void TappedUpgrade()
    {
        TappedInfo();
    }

    public void TappedInfo()
    {
        // The popup is initialised with this card and the upgrade callback before it is shown.
        UISingletonScreen<CardInfoPopup>.Instance.Initialise(m_CardDefinition, Event_UpgradeCardTapped);
        UISingletonScreen<CardInfoPopup>.Instance.ShowMenu();
    }

    public void TappedCard()
    {
        if (m_OnTappedCard != null)
        {
            m_OnTappedCard(this);
        }
    }

	/// <summary>
	/// Each reveal effect is optional. The animator and the tweener are enabled before they are
	/// triggered, so they can be left disabled in the prefab until the reveal.
	/// </summary>
	public void TriggerRevealEffects()
	{
		if(m_RevealAnimator)
		{
			m_RevealAnimator.enabled = true;
			m_RevealAnimator.SetTrigger(m_RevealAnimatorTrigger);
		}

		if(m_RevealTweenEffect)
		{
			m_RevealTweenEffect.enabled = true;
			m_RevealTweenEffect.PlayForward();
		}

		if(m_RevealParticleEffect)
		{
			m_RevealParticleEffect.SetActive(true);
		}

		m_OverlayPanel.gameObject.SetActive(true);
	}

    /// <summary>
    /// The callback passed to the card info popup; it forwards the upgrade to OnCardUpgraded
    /// listeners.
    /// </summary>
    private void Event_UpgradeCardTapped()
    {
        if (m_OnCardUpgraded != null)
        {
            m_OnCardUpgraded(this);
        }
    }
}
