/*
 * Shows a trick card being upgraded. It first fills the stats panel with the card's values one
 * level below what the inventory reports. It then drains the progress bar, counts each stat up
 * toward its new value, and closes itself. Initialise records the card and the completion
 * callback, sets the starting values and starts DoInit. DoInit sets flags that Update reads each
 * frame, and SkipPopup can jump ahead one stage. HideMenu destroys the card view and releases the
 * XP bar found by ShowMenu, so ShowMenu must run before the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Facebook.Unity;

public class UpgradeCardPopup : UISingletonScreen<UpgradeCardPopup>
{
    /// <summary>
    /// XP bar found in the scene by ShowMenu. Its animation stays blocked while the popup is open,
    /// and HideMenu needs this field set to unblock it.
    /// </summary>
    private UIXPBar xpBar;

    [SerializeField, Header("Colours")]
    private Color m_ProgressBarColor = new Color(0.2f, 0.6f, 1f);

    [SerializeField]
    private Color m_CanUpgradeColor = new Color(0f, 1f, 0f);

    [SerializeField] 
    private Color m_AirTrickColour = new Color(0.2f, 0.6f, 1f);

    [SerializeField] 
    private Color m_GrindTrickColour = new Color(0.8f, 0.2f, 0.8f);

    [SerializeField] 
    private GameObject m_PointsPerMeterObject;

    [SerializeField] 
    private GameObject m_PointsWhenLandedObject;

    [SerializeField]
    private UILabel m_TrickNameLabel;

    [SerializeField]
    private UISprite m_TrickIcon;

    [SerializeField] 
    private UILabel m_PointsHeaderLabel;

    [SerializeField]
    private UILabel m_ImmediatePointsHeaderLabel;

    [SerializeField, Header("Stats")]
    private UILabel m_LevelLabel;

    [SerializeField]
    private UILabel m_PointsLabel;

    [SerializeField]
    private UILabel m_DeltaPointsLabel;

    [SerializeField]
    private UILabel m_ImmediatePointsLabel;

    [SerializeField]
    private UILabel m_DeltaImmediatePointsLabel;

    [SerializeField]
    private UILabel m_PointsUnitLabel;

    [SerializeField]
    private UILabel m_PassiveKudosLabel;

    [SerializeField]
    private UILabel m_PassiveKudosDeltaLabel;

    [SerializeField]
    private UILabel m_KudosRewardLabel;

    [SerializeField]
    private UILabel m_KudosRewardDeltaLabel;

    [SerializeField]
    private GameObject m_KudosRewardRoot;

    [SerializeField, Header("Variables")]
    private float m_AutoCloseTimer = 8f;

    [SerializeField]
    private float m_VariableChangeTimer = 2.5f;

    [SerializeField]
    private float m_TweenSpeed = 5f;

    [SerializeField] 
    private float m_TrickCardScale = 1f;

    [SerializeField] 
    private UIProgressBar m_ProgressBar;

    [SerializeField] 
    private UISprite m_ProgressBarSprite;

    [SerializeField] 
    private UISprite m_CenterGemSprite;

    [SerializeField] 
    private UISprite m_LevelGemSprite;

    [SerializeField] 
    private UISprite m_SegmentSprite;

    [SerializeField] 
    private UILabel m_ProgressLabel;

    /// <summary>
    /// Largest upgrade target that has a matching segment sprite. Above it the segment sprite is
    /// hidden. Sprite names use a two-digit count, so a target of 8 gives the prefix followed by
    /// 08.
    /// </summary>
    [SerializeField] 
    private int m_MaximumSegments = 24;

    [SerializeField] 
    private string m_SegmentPrefix = "UIL5-UI_Gacha_Segment_";

    /// <summary>
    /// Both gem sprite names are their prefix followed by the name of the card's rarity enum value.
    /// </summary>
    [SerializeField] 
    private string m_CenterGemPrefix = "UIL5-UI_Gacha_Gem_Front_";

    [SerializeField] 
    private string m_LevelGemPrefix = "UIL5-UI_Gacha_Gem_Back_";

    [SerializeField] 
    private UIWidget[] m_TintableObjects;

    [SerializeField] 
    private GameObject m_PointsDisplayObject;

    [SerializeField] 
    private TweenGroupController m_TweenGroupController;

    /// <summary>
    /// Card view created under the trick icon by Initialise and destroyed again in HideMenu.
    /// </summary>
    private CardTemplate m_CardTemplate;

    private TrickCardDefinition m_UpgradeTrick;

    /// <summary>
    /// Handle to the DoInit timeline, kept so SkipPopup and HideMenu can stop it.
    /// </summary>
    private Coroutine m_InitCoroutine;

    /// <summary>
    /// Set by DoInit. While it is true, Update drains the progress bar, and Update clears it once
    /// the bar reaches zero.
    /// </summary>
    private bool m_AnimateProgressBar;

    /// <summary>
    /// Set by LevelUp. While it is true, Update moves every Current stat toward its Final value
    /// each frame.
    /// </summary>
    private bool m_VariablesChanged;

    /// <summary>
    /// False until LevelUp has run. SkipPopup uses it to choose between jumping to the level-up
    /// stage and closing the popup.
    /// </summary>
    private bool m_IsDisplayingLevelUpScreen;

    /// <summary>
    /// Each stat uses a Current, Final and Increment triple. Current is what the label shows and
    /// Final is set in OnTrickChanged. Increment is the per-level difference, computed in
    /// Initialise, or in OnTrickChanged for the kudos reward, and it sizes the per-frame step in
    /// IncrementVariable.
    /// </summary>
    private float m_CurrentKudosPerSecond;

    private float m_FinalKudosPerSecond;

    private float m_KudosPerSecondIncrement;

    private float m_CurrentPoints;

    private float m_FinalPoints;

    private float m_PointsIncrement;

    private float m_CurrentKudosReward;

    private float m_FinalKudosReward;

    private float m_KudosRewardIncrement;

    private float m_CurrentImmediatePoints;

    private float m_FinalImmediatePoints;

    private float m_ImmediatePointsIncrement;

    /// <summary>
    /// Cards needed for the upgrade. Update multiplies the bar value by it for the label, so a
    /// value of 0.5 with 10 required shows 5/10.
    /// </summary>
    private int m_QuantityRequired;

    /// <summary>
    /// Invoked once the popup is hidden, at the end of HideMenu.
    /// </summary>
    private System.Action OnCompleteCallback;

    protected override string m_ScreenName
    {
        get
        {
            return name;
        }
    }

    /// <summary>
    /// Override base show menu to add a block on animations while the UpgradePopup is displayed.
    /// </summary>
    public override void ShowMenu()
    {
        base.ShowMenu();

        // Find the UIXPBar
        xpBar = FindObjectOfType<UIXPBar>();

        // Block for this game screen
        xpBar.AnimationBlocked = true;
    }

    /// <summary>
    /// Sets up the popup for one trick card. Starting stats are read at one level below the
    /// inventory level. Each Increment is the getter with no level argument minus the getter at
    /// that lower level.
    /// </summary>
    public void Initialise(TrickCardDefinition trickDefinition, System.Action _OnCompleteCallback)
    {
        m_UpgradeTrick = trickDefinition;
        OnCompleteCallback = _OnCompleteCallback;

        // DoInit begins with a wait, so every field below is filled before its timed steps run.
        m_InitCoroutine = StartCoroutine(DoInit());

        // If the inventory reports level 3, stats are read at level index 2 and the label shows 3.
        // LevelUp later reads index 3 and shows 4.
        int currentCardLevel = CardManager.Instance.InventoryUpgradeLevel(trickDefinition) - 1;
        CardManager.CardLevelInfo nextCardLevel = CardManager.Instance.GetCardLevelInfo(m_UpgradeTrick.TrickRarity, currentCardLevel);

        m_LevelLabel.text = (currentCardLevel + 1).ToString();
        // The bar starts full with the label at target/target. Update then counts it down to
        // 0/target.
        m_ProgressLabel.text = $"{nextCardLevel.NextUpgradeTargetCards}/{nextCardLevel.NextUpgradeTargetCards}";
        m_QuantityRequired = nextCardLevel.NextUpgradeTargetCards;
        m_ProgressBar.value = 1f;

        TrickCardDefinition currentTrickCard = trickDefinition;

        m_TrickNameLabel.text = LocalisationManager.Instance.GetLocalisation(trickDefinition.CardText);

        m_CardTemplate = CardManager.Instance.InstantiateCardTemplate(trickDefinition, true);
        m_CardTemplate.transform.parent = m_TrickIcon.transform;
        m_CardTemplate.transform.localPosition = Vector3.zero;
        m_CardTemplate.transform.localScale = Vector3.one * m_TrickCardScale;

        m_VariablesChanged = false;
        m_KudosRewardRoot.gameObject.SetActive(currentTrickCard.Signature);
        m_PassiveKudosDeltaLabel.gameObject.SetActive(false);
        m_KudosRewardDeltaLabel.gameObject.SetActive(false);

        if (nextCardLevel.NextUpgradeTargetCards <= m_MaximumSegments)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_SegmentSprite, m_SegmentPrefix + nextCardLevel.NextUpgradeTargetCards.ToString("00"));
        }
        else
        {
            m_SegmentSprite.gameObject.SetActive(false);


        }

        // Must follow the assignment of m_UpgradeTrick, because the tint is chosen from that
        // card's rarity.
        SetTintColours();

        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_CenterGemSprite, (m_CenterGemPrefix + m_UpgradeTrick.TrickRarity));
        SingletonMonoBehaviour<UI>.Instance.SetSprite(m_LevelGemSprite, (m_LevelGemPrefix + m_UpgradeTrick.TrickRarity));

        // Stats are filled in only when both point labels are assigned. Otherwise the Current and
        // Increment fields keep their earlier values.
        if (m_PointsLabel != null && m_ImmediatePointsLabel != null)
        {
            m_PointsLabel.enabled = true;

            m_CurrentKudosPerSecond = currentTrickCard.GetKudosPerSecond(currentTrickCard.TrickRarity, currentCardLevel);

            m_PassiveKudosLabel.text = (m_CurrentKudosPerSecond.ToString());

            m_KudosPerSecondIncrement = currentTrickCard.GetKudosPerSecond() - currentTrickCard.GetKudosPerSecond(currentTrickCard.TrickRarity, currentCardLevel);

            m_PassiveKudosDeltaLabel.text = $"+{m_KudosPerSecondIncrement}";

            m_PassiveKudosDeltaLabel.gameObject.SetActive(false);

            // Air tricks show one points-on-landing value. Other trick types show points per meter
            // plus a separate immediate-points row.
            if (currentTrickCard.TrickData.Type == TrickData.TrickType.Air)
            {
                m_PointsPerMeterObject.SetActive(false);
                m_PointsWhenLandedObject.SetActive(true);

                m_CurrentPoints = currentTrickCard.GetImmediatePoints(currentCardLevel);

                m_PointsLabel.text = m_CurrentPoints.ToString();

                // The kudos reward is read only for signature cards, matching m_KudosRewardRoot
                // being shown only for them.
                if (currentTrickCard.Signature)
                {
                    m_CurrentKudosReward = currentTrickCard.GetAerialSignatureKudos(currentCardLevel);

                    m_KudosRewardLabel.text = m_CurrentKudosReward.ToString();
                }

                m_PointsUnitLabel.enabled = false;

                m_PointsLabel.color = m_AirTrickColour;

                m_ImmediatePointsHeaderLabel.gameObject.SetActive(false);

                m_ImmediatePointsLabel.gameObject.SetActive(false);

                // Step size for the count-up. For example, 100 points at the shown level and 150
                // from the no-argument getter gives +50.
                m_PointsIncrement = currentTrickCard.GetImmediatePoints() - currentTrickCard.GetImmediatePoints(currentCardLevel);

                m_DeltaPointsLabel.text = $"+{m_PointsIncrement}";

                m_DeltaPointsLabel.gameObject.SetActive(false);

                m_DeltaImmediatePointsLabel.gameObject.SetActive(false);
            }
            else
            {

                m_PointsPerMeterObject.SetActive(true);
                m_PointsWhenLandedObject.SetActive(false);

                m_CurrentPoints = currentTrickCard.GetPointsPerMeter(currentCardLevel);

                m_PointsLabel.text = m_CurrentPoints.ToString();

                if (currentTrickCard.Signature)
                {
                    m_CurrentKudosReward = currentTrickCard.GetGrindSignatureKudos(currentCardLevel);

                    m_KudosRewardLabel.text = m_CurrentKudosReward.ToString();
                }

                m_PointsUnitLabel.gameObject.SetActive(true);

                m_PointsUnitLabel.color = m_GrindTrickColour;

                m_PointsLabel.color = m_GrindTrickColour;

                m_CurrentImmediatePoints = currentTrickCard.GetImmediatePoints(currentCardLevel);

                m_ImmediatePointsLabel.text = m_CurrentImmediatePoints.ToString();

                m_ImmediatePointsLabel.color = m_GrindTrickColour;

                m_ImmediatePointsHeaderLabel.gameObject.SetActive(true);

                m_ImmediatePointsLabel.gameObject.SetActive(true);

                m_PointsIncrement = currentTrickCard.GetPointsPerMeter() - currentTrickCard.GetPointsPerMeter(currentCardLevel);

                m_DeltaPointsLabel.text = $"+{m_PointsIncrement}";

                m_DeltaPointsLabel.gameObject.SetActive(false);

                m_ImmediatePointsIncrement = currentTrickCard.GetImmediatePoints() - currentTrickCard.GetImmediatePoints(currentCardLevel);

                m_DeltaImmediatePointsLabel.text = $"+{m_ImmediatePointsIncrement}";

                m_DeltaImmediatePointsLabel.gameObject.SetActive(false);
            }
        }

        m_IsDisplayingLevelUpScreen = false;
    }

    /// <summary>
    /// Switches the panel to the upgraded state. It shows the delta labels and sets each Final
    /// target that Update counts toward. It reads the inventory level directly, one above the level
    /// Initialise used. For signature cards it also computes the kudos reward increment against the
    /// reward shown at the start.
    /// </summary>
    private void OnTrickChanged(CardDefinition trickDefinition)
    {
        TrickCardDefinition next = trickDefinition as TrickCardDefinition;

        int upgradeLevel = CardManager.Instance.InventoryUpgradeLevel(trickDefinition);

        if (m_PointsLabel != null)
        {
            m_PointsLabel.gameObject.SetActive(true);

            m_FinalKudosPerSecond = next.GetKudosPerSecond();

            m_PassiveKudosDeltaLabel.gameObject.SetActive(true);

            if (next.TrickData.Type == TrickData.TrickType.Air)
            {
                m_FinalPoints = next.GetImmediatePoints();

                m_PointsUnitLabel.gameObject.SetActive(false);

                if (next.Signature)
                {
                    m_FinalKudosReward = next.GetAerialSignatureKudos(upgradeLevel);

                    m_KudosRewardIncrement = m_FinalKudosReward - m_CurrentKudosReward;

                    m_KudosRewardDeltaLabel.gameObject.SetActive(true);

                    m_KudosRewardDeltaLabel.text = $"{m_KudosRewardIncrement}";
                }

                m_DeltaPointsLabel.gameObject.SetActive(true);

                m_ImmediatePointsHeaderLabel.gameObject.SetActive(false);

                m_ImmediatePointsLabel.gameObject.SetActive(false);

                m_DeltaImmediatePointsLabel.gameObject.SetActive(false);
            }
            else
            {
                m_FinalPoints = next.GetPointsPerMeter();

                m_PointsUnitLabel.gameObject.SetActive(true);

                m_PointsUnitLabel.color = m_GrindTrickColour;

                if (next.Signature)
                {
                    m_FinalKudosReward = next.GetGrindSignatureKudos(upgradeLevel);

                    m_KudosRewardIncrement = m_FinalKudosReward - m_CurrentKudosReward;

                    m_KudosRewardDeltaLabel.gameObject.SetActive(true);

                    m_KudosRewardDeltaLabel.text = $"{m_KudosRewardIncrement}";
                }

                m_DeltaPointsLabel.gameObject.SetActive(true);

                m_ImmediatePointsHeaderLabel.gameObject.SetActive(true);

                m_ImmediatePointsLabel.gameObject.SetActive(true);

                m_DeltaImmediatePointsLabel.gameObject.SetActive(true);

                m_FinalImmediatePoints = next.GetImmediatePoints();
            }
        }
    }

    /// <summary>
    /// True when the owned upgrade quantity reaches the target for the card's current inventory
    /// level, for example 10 owned against a target of 10.
    /// </summary>
    private bool CanFinish()
    {
        int currentCardLevel = CardManager.Instance.InventoryUpgradeLevel(m_UpgradeTrick);

        CardManager.CardLevelInfo nextCardLevel = CardManager.Instance.GetCardLevelInfo(m_UpgradeTrick.TrickRarity, currentCardLevel);

        if (CardManager.Instance.UpgradeQuantity(m_UpgradeTrick) >= nextCardLevel.NextUpgradeTargetCards)
        {
            return true;
        }

        return false;
    }

    private bool IsFullyUpgraded()
    {
        return CardManager.Instance.IsFullyUpgraded(m_UpgradeTrick);
    }

    /// <summary>
    /// Runs the popup's timeline. With the default 2.5 s change timer, the bar starts draining
    /// after 0.875 s and LevelUp runs 2.5 s later. The popup then closes itself after another 8 s.
    /// </summary>
    private IEnumerator DoInit()
    {
        yield return new WaitForSeconds(m_VariableChangeTimer * 0.35f);

        m_AnimateProgressBar = true;

        yield return new WaitForSeconds(m_VariableChangeTimer);

        LevelUp();

        yield return new WaitForSeconds(m_AutoCloseTimer);

        HideMenu();
    }
    /// <summary>
    /// Second stage of the popup. PopIn is reset before it plays, so the tween restarts from its
    /// start. The level label moves to inventory level + 1, OnTrickChanged supplies the targets,
    /// and the flag set last makes the next skip close the popup.
    /// </summary>
    private void LevelUp()
    {
        m_VariablesChanged = true;

        m_PointsLabel.gameObject.SetActive(true);
        m_ProgressBar.gameObject.SetActive(true);

        m_TweenGroupController.Reset("PopIn");
        m_TweenGroupController.PlayTweenGroupForward("PopIn", true);

        int currentCardLevel = CardManager.Instance.InventoryUpgradeLevel(m_UpgradeTrick);

        m_LevelLabel.text = (currentCardLevel + 1).ToString();

        OnTrickChanged(m_UpgradeTrick);

        m_IsDisplayingLevelUpScreen = true;
    }
    
    /// <summary>
    /// The first call stops the timeline and jumps straight to the level-up stage. Any later call
    /// closes the popup.
    /// </summary>
    public void SkipPopup()
    {
        if (!m_IsDisplayingLevelUpScreen)
        {
            StopCoroutine(m_InitCoroutine);

            LevelUp();
        }
        else
        {
            HideMenu();
        }
    }

    private void Update()
    {
        if (m_AnimateProgressBar)
        {
            // Animate the progress bar with a speed variable, ticking down
            if (m_ProgressBar.value >= 0)
            {
                // At the default m_TweenSpeed of 5, a full bar drains in about 0.2 s.
                m_ProgressBar.value -= (Time.deltaTime * m_TweenSpeed);
            }

            // Update Label
            m_ProgressLabel.text = $"{Mathf.RoundToInt(m_ProgressBar.value * m_QuantityRequired)}/{m_QuantityRequired}";

            if (m_ProgressBar.value <= 0)
            {
                m_AnimateProgressBar = false;
            }
        }

        if (m_VariablesChanged)
        {
            // Within 1 of its target, a value snaps to it. Farther away, it steps through
            // IncrementVariable. The same rule repeats for each stat below.
            if (Mathf.Abs(m_FinalKudosPerSecond - m_CurrentKudosPerSecond) > 1f)
            {
                m_CurrentKudosPerSecond = IncrementVariable(m_CurrentKudosPerSecond, m_FinalKudosPerSecond, m_KudosPerSecondIncrement);
            }
            else
            {
                m_CurrentKudosPerSecond = m_FinalKudosPerSecond;
            }

            m_PassiveKudosLabel.text = Mathf.RoundToInt(m_CurrentKudosPerSecond).ToString();

            if (Mathf.Abs(m_FinalKudosReward - m_CurrentKudosReward) > 1f)
            {
                m_CurrentKudosReward = IncrementVariable(m_CurrentKudosReward, m_FinalKudosReward, m_KudosRewardIncrement);
            }
            else
            {
                m_CurrentKudosReward = m_FinalKudosReward;
            }

            m_KudosRewardLabel.text = Mathf.RoundToInt(m_CurrentKudosReward).ToString();

            // Matches the branch taken in Initialise: air tricks tween one points value, other
            // types also tween the immediate points.
            if (m_UpgradeTrick.TrickData.Type == TrickData.TrickType.Air)
            {
                if (Mathf.Abs(m_FinalPoints - m_CurrentPoints) > 1f)
                {
                    m_CurrentPoints = IncrementVariable(m_CurrentPoints, m_FinalPoints, m_PointsIncrement);
                }
                else
                {
                    m_CurrentPoints = m_FinalPoints;
                }

                m_PointsLabel.text = Mathf.RoundToInt(m_CurrentPoints).ToString();
            }
            else
            {
                if (Mathf.Abs(m_FinalPoints - m_CurrentPoints) > 1f)
                {
                    m_CurrentPoints = IncrementVariable(m_CurrentPoints, m_FinalPoints, m_PointsIncrement);
                }
                else
                {
                    m_CurrentPoints = m_FinalPoints;
                }

                m_PointsLabel.text = Mathf.RoundToInt(m_CurrentPoints).ToString();

                if (Mathf.Abs(m_FinalImmediatePoints - m_CurrentImmediatePoints) > 1f)
                {
                    m_CurrentImmediatePoints = IncrementVariable(m_CurrentImmediatePoints, m_FinalImmediatePoints, m_ImmediatePointsIncrement);
                }
                else
                {
                    m_CurrentImmediatePoints = m_FinalImmediatePoints;
                }
                

                m_ImmediatePointsLabel.text = Mathf.RoundToInt(m_CurrentImmediatePoints).ToString();
            }
        }
    }

    /// <summary>
    /// Moves current 2.5% of increment toward target per call, with no clamp at the target; the
    /// caller's within-1 check sets the exact value. An increment of 50 gives steps of 1.25, so 50
    /// is covered in about 40 frames.
    /// </summary>
    private float IncrementVariable(float current, float target, float increment)
    {
        if (current > target)
        {
            current -= (increment * 0.025f);
        }
        else if (current < target)
        {
            current += (increment * 0.025f);
        }
        else
        {
            return current;
        }

        return current;
    }

    /// <summary>
    /// Tints every widget in m_TintableObjects with the light colour for the card's rarity, or
    /// white for any rarity not listed.
    /// </summary>
    private void SetTintColours()
    {
        Color rarityColour;

        switch (m_UpgradeTrick.TrickRarity)
        {
            case eTrickRarity.Common:
                rarityColour = SingletonMonoBehaviour<RarityColourManager>.Instance.CommonColours.LightColour;
                break;

            case eTrickRarity.Uncommon:
                rarityColour = SingletonMonoBehaviour<RarityColourManager>.Instance.UncommonColours.LightColour;
                break;

            case eTrickRarity.Rare:
                rarityColour = SingletonMonoBehaviour<RarityColourManager>.Instance.RareColours.LightColour;
                break;

            case eTrickRarity.Epic:
                rarityColour = SingletonMonoBehaviour<RarityColourManager>.Instance.EpicColours.LightColour;
                break;

            case eTrickRarity.Legendary:
                rarityColour = SingletonMonoBehaviour<RarityColourManager>.Instance.LegendaryColours.LightColour;
                break;

            default:
                rarityColour = Color.white;
                break;
        }

        for (int i = 0; i < m_TintableObjects.Length; i++)
        {
            m_TintableObjects[i].color = rarityColour;
        }
    }

    /// <summary>
    /// Ends the popup: snaps PopIn to its end state, destroys the card view made in Initialise and
    /// stops the timeline. It then releases the XP bar block, and only after that calls the
    /// completion callback. DoInit and SkipPopup both lead here.
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();

        m_TweenGroupController.SetToEnd("PopIn");

        Destroy(m_CardTemplate.gameObject);

        StopCoroutine(m_InitCoroutine);

        // Unblock UIXPBar
        xpBar.AnimationBlocked = false;

        OnCompleteCallback?.Invoke();
    }
}
