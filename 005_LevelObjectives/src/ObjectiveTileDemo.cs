/*
 * Shows one level objective as a tile: its name or a hidden "?", a strike-through fill, background
 * and text colours, an optional reward badge and an optional skip button backed by a store item.
 * Initialise sets all of this from the objective and from whether its reward may be played in this
 * run. Animate either fires the "BlinkMe" animator trigger and waits for
 * ObjectiveTileAnimationBehaviour's state exit to reach OnAnimationComplete, or calls its callback
 * at once when no reward is allowed. The skip button reports through the delegate given to
 * Initialise. Every Update recolours the skip label according to whether the skip is affordable.
 */
using System;
using Competitions;
using SelnoRelClient.Welrovio.StoreItems;
using SelnoRelClient.Store.Core;
using LevelObjectives;
using UnityEngine;

public class ObjectiveTileDemo : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Label;
    [SerializeField]
    private AnimatedColor m_LabelColour;
    
    [SerializeField]
    private LevelObjectiveInstance m_Objective;

    [SerializeField]
    private GameObject m_CompleteOverlay;
    [SerializeField]
    private GameObject m_HiddenOverlay;
    [SerializeField]
    private AnimatedFill m_StrikeFill;

    [SerializeField]
    private UISprite m_RewardSprite;
    [SerializeField] private GameObject m_RewardRoot;

    [SerializeField]
    private AnimatedColor m_BackgroundColour;

    [SerializeField]
    private GameObject m_SkipButtonRoot;
    [SerializeField]
    private UILabel m_SkipLabel;
    [SerializeField]
    private UILabel m_SkipQuantity;
    [SerializeField]
    private Color m_CannotSkipColour;

    [SerializeField] Animator m_Animator;

    [SerializeField] private UILabel m_RewardLabel;

    [Header("Reward Colours")] [SerializeField] private UISprite m_BoardSprite;
    [SerializeField] private UILabel m_RewardNumberSymbol;
    [SerializeField] private UILabel m_RewardNumberLabel;
    [SerializeField] private UISprite m_RewardGlowSprite;

    [Header("Text Colours")]
    [SerializeField] private Color m_TextColourComplete;
    [SerializeField] private Color m_TextColourIncomplete;

    [Header("Colours")]
    [SerializeField] private Color m_BGColourComplete;
    [SerializeField] private Color m_BGColourIncomplete;

    [Header("Runtime Debug")]
    [SerializeField]
    private LevelObjectiveDefinition m_ObjectiveDefinition;
    /// <summary>
    /// Given to Initialise and called by OnSkipPressedCallback.
    /// </summary>
    private Action<ObjectiveTileDemo> m_SkipDelegate;
    /// <summary>
    /// Set by Animate and cleared after it has been called once.
    /// </summary>
    private Action<ObjectiveTileDemo> m_AnimationCompleteDelegate;
    private bool m_RewardReadiness;
    private StoreItem m_SkipStoreItem;

    public LevelObjectiveInstance Objective { get { return m_Objective; } }

    public bool RewardAllowed { get; private set; }

    public StoreItem SkipStoreItem { get { return m_SkipStoreItem; } }

    /// <summary>
    /// Skip is offered only when Initialise received a store item.
    /// </summary>
    public bool CanSkip { get { return (m_SkipStoreItem != null); } }

    /// <summary>
    /// The objective was completed in this run and its reward is still to play.
    /// </summary>
    public bool Completed { get { return m_Objective != null && m_Objective.IsComplete && RewardAllowed; } }

    /// <summary>
    /// The objective was completed before this run.
    /// </summary>
    public bool AlreadyCompleted { get { return m_Objective != null && m_Objective.IsComplete && !RewardAllowed; } }

    /// <summary>
    /// Set once the reveal sequence has moved past this tile.
    /// </summary>
    public bool Skipped { get; set; }

    public void Initialise(LevelObjectiveInstance objective, bool showAutomaticFormat, bool isRevealed, bool rewardAllowed, StoreItem skipStoreItem = null, Action<ObjectiveTileDemo> skipDelegate = null)
    {
        RewardAllowed = rewardAllowed;
        
        m_Objective = objective;
        m_ObjectiveDefinition = m_Objective.Definition;
        m_SkipDelegate = skipDelegate;

        // The skip button needs both a store item and an incomplete objective; TimedUnlock applies
        // the same rule again.
        m_SkipButtonRoot.SetActive(skipStoreItem != null && !Objective.IsComplete);
        m_SkipStoreItem = skipStoreItem;
        
        UpdateSkipStoreItemTextFields();

        // This is only logged. Such a tile still shows the skip button, and pressing it logs again
        // in OnSkipPressedCallback.
        if (skipStoreItem != null && skipDelegate == null)
        {
            Debug.LogError("We have a skip item but no skip delegate.", gameObject);
        }

        if (m_Animator == null)
        {
            Debug.LogError("We do not have an animator. Animator locator failed!", gameObject);
        }
        else
        {
            // Each exit from the animator's tile behaviour state reaches OnAnimationComplete.
            m_Animator.GetBehaviour<ObjectiveTileAnimationBehaviour>().OnStateExitEvent += OnAnimationComplete;
        }

        // Stays hidden unless a reward below is shown.
        m_RewardRoot.SetActive(false);

        bool showRewardDetails = false;
        // Reward details show when rewardAllowed matches completion, and never for a bonus
        // objective without an allowed reward. So complete and allowed shows the reward,
        // incomplete and not allowed shows it unless the objective is a bonus, and the other two
        // combinations hide it.
        if (rewardAllowed == Objective.IsComplete)
        {
            if (!objective.Definition.IsBonusObjective || rewardAllowed)
            {
                showRewardDetails = true;
            }
        }

        if (showRewardDetails)
        {
            // Only the first reward not hidden in the competition table is shown, because the
            // break ends the loop after it. If every reward is hidden, the reward root stays
            // inactive.
            for (int cntRewards = 0; cntRewards < objective.RewardList.Length; cntRewards++)
            {
                // Skip display of hidden in competition table rewards.
                if (objective.RewardList[cntRewards].HideInCompetitionTable)
                    continue;

                m_RewardLabel.text = LocalisationManager.Instance.GetLocalisation(objective.RewardList[cntRewards].GetRewardLocalisation());
                m_RewardRoot.SetActive(true);
                m_RewardNumberLabel.color = objective.RewardList[cntRewards].GetRewardColour();
                m_RewardNumberSymbol.color = objective.RewardList[cntRewards].GetRewardColour();
                m_BoardSprite.color = objective.RewardList[cntRewards].GetRewardColour();
                m_RewardGlowSprite.color = objective.RewardList[cntRewards].GetRewardColour();
                m_RewardNumberLabel.text = objective.RewardList[cntRewards].GetRewardItemCount().ToString();
                
                //determine the reward type and show the correct image
                if (objective.RewardList[cntRewards] is CurrencyReward)
                {
                    //if we're a bobblehead then show the bobblehead
                    if (((CurrencyReward)objective.RewardList[cntRewards]).CardType.Name.Contains("Bobblehead"))
                        m_RewardSprite.spriteName = "sign_icon_bobble";
                    else
                        m_RewardSprite.spriteName = "sign_icon_sparks";
                }
                else if (objective.RewardList[cntRewards] is CardReward)
                {
                    eTrickRarity rarity = ((CardReward)objective.RewardList[cntRewards]).CardRarity;
                    
                    // Any rarity other than Rare or Uncommon falls back to the common icon.
                    if (rarity == eTrickRarity.Rare)
                        m_RewardSprite.spriteName = "sign_icon_trickcard_rare";
                    else if (rarity == eTrickRarity.Uncommon)
                        m_RewardSprite.spriteName = "sign_icon_trickcard_uncommon";
                    else
                        m_RewardSprite.spriteName = "sign_icon_trickcard_common";
                }
                else if (objective.RewardList[cntRewards] is CardPackReward)
                {
                    m_RewardSprite.spriteName = "sign_icon_trickcardpackcommon";
                }
                // A reward of a type other than the three checked keeps the sprite's previous
                // name.
                break;

            }
        }

        if (Objective.IsHidden)
        {
            // The "?" is set but the label is disabled, so the label shows nothing.
            m_Label.text =  "?";
            m_Label.enabled = false;

            if (m_HiddenOverlay != null)
            {
                m_HiddenOverlay.SetActive(true);
            }

            // A hidden objective that is already complete still shows a full strike.
            if (Objective.IsComplete)
            {
                m_StrikeFill.fillAmount = 1;
            }
            else
            {
                m_StrikeFill.fillAmount = 0;
            }
        }
        else
        {
            m_Label.enabled = true;

            if (!Objective.IsComplete)
            {
                // Incomplete objectives may use the automatic format, while complete ones always
                // use the plain display name.
                m_Label.text = (showAutomaticFormat ? Objective.GetFormattedAutomatic() : Objective.GetDisplayName());
            }
            else
            {
                m_Label.text = Objective.GetDisplayName();
            }

            if (m_HiddenOverlay != null)
            {
                m_HiddenOverlay.SetActive(false);
            }

            // For an objective completed before this run, the finished colours and a full strike
            // are set directly and the animator is disabled so it does not change them. A tile
            // completed in this run, with a reward allowed, keeps the incomplete look here.
            if (Objective.IsComplete && !rewardAllowed)
            {
                if (m_Animator != null)
                {
                    m_Animator.enabled = false;
                }
                m_LabelColour.color = m_TextColourComplete;
                m_BackgroundColour.color = m_BGColourComplete;
                m_StrikeFill.fillAmount = 1;
                m_StrikeFill.gameObject.SetActive(true);
            }
            else
            {
                m_LabelColour.color = m_TextColourIncomplete;
                m_BackgroundColour.color = m_BGColourIncomplete;
                m_StrikeFill.fillAmount = 0;
            }
        }
    }

    public void Animate(Action<ObjectiveTileDemo> onComplete)
    {
        // Without an allowed reward there is nothing to play, so the callback runs synchronously.
        if (RewardAllowed)
        {
            m_AnimationCompleteDelegate = onComplete;

            if (m_Animator != null)
            {
                m_Animator.SetTrigger("BlinkMe");
            }
        }
        else
        {
            onComplete(this);
        }
    }

    public void OnAnimationComplete()
    {
        // Calls the stored callback and then clears it, so later state exits do not repeat it.
        if (m_AnimationCompleteDelegate != null && !m_RewardReadiness)
        {
            m_AnimationCompleteDelegate(this);
            m_AnimationCompleteDelegate = null;
        }
    }

    /// <summary>
    /// Holds the tile back for a timed reveal: its skip button is hidden until TimedUnlock.
    /// </summary>
    public void SetTimeout()
    {
        Skipped = false;
        m_SkipButtonRoot.SetActive(false);
    }

    /// <summary>
    /// Reveals a tile held back by SetTimeout with its blink animation.
    /// </summary>
    public void TimedUnlock()
    {
        // Applies the same skip-button rule as Initialise, then plays the blink.
        m_SkipButtonRoot.SetActive(m_SkipStoreItem != null && !Objective.IsComplete);

        if (m_Animator != null)
        {
            m_Animator.SetTrigger("BlinkMe");
        }
    }

    void HandleRewardReadyness()
    {
    }

    private void UpdateSkipStoreItemTextFields()
    {
        // Only the first cost is read, and only a SparksCostPackage updates the quantity text;
        // otherwise the text keeps its previous value.
        if (m_SkipStoreItem == null || m_SkipStoreItem.Costs == null)
            return;

        var sparksCost = m_SkipStoreItem.Costs[0] as SparksCostPackage;
        if (sparksCost != null)
        {
            m_SkipQuantity.text = string.Format("{0}", sparksCost.decryptedSparks);
        }
    }

    public void UpdateAffordabilityDisplay()
    {
        if (CanSkip)
        {
            // Asks StoreManager whether the item is affordable by sparks or kudos. Without a skip
            // item, the label colour is left unchanged.
            UpdateAffordabilityDisplay(StoreManager.instance.IsItemAffordableBySparksOrKudos(m_SkipStoreItem.Costs));
        }
    }

    public void UpdateAffordabilityDisplay(bool canAfford)
    {
        // The label is white when the skip is affordable and m_CannotSkipColour otherwise.
        m_SkipLabel.color = (canAfford ? Color.white : m_CannotSkipColour);
    }

    public void OnSkipPressedCallback()
    {
        // Without a delegate from Initialise, the press is logged and ignored.
        if (m_SkipDelegate == null)
        {
            Debug.LogError("No skip pressed delegate! Is OnSkipPressedCallback called correctly?", gameObject);
            return;
        }

        m_SkipDelegate(this);
    }

    private void Update()
    {
        // Polled every frame so the label keeps up with the current affordability.
        UpdateAffordabilityDisplay();
    }
}
