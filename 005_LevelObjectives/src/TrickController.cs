/*
 * Turns player input and movement events into skateboard tricks of four kinds (air, grind, manual
 * and wall grind), keeps track of the single active trick, and scores it. Input flows from
 * ProcessControlInput into a per-call buffer, then to ProcessBufferedTricks, which picks the first
 * usable trick and passes it to TryBeginTrick. That method ends the current trick, runs
 * TrickDef.PerformTrick, plays a rarity sound and raises OnTrickBegan. TrickDef instances and the
 * controller share m_ActiveTrick and m_TricksLocked, which the grind and air coroutines also
 * write. InitialiseTrickLoadout must run before any input or unlock call, because the trick arrays
 * stay null until then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using System;

/// <summary>
/// Reached everywhere, including from the nested TrickDef, through
/// SingletonMonoBehaviour&lt;TrickController&gt;.Instance, so only one instance may exist in a
/// scene.
/// </summary>
public class TrickController : SingletonMonoBehaviour<TrickController>
{
    #region delegates
    /// <summary>
    /// The rating is the ended trick's TrickRating; for air tricks AirTrickRoutine sets it to the
    /// animation's normalized time, so it runs from 0 up to about 1.
    /// </summary>
    public delegate void TrickEnded(TrickDef def, float rating);
    public event Action<TrickDef> OnTrickBegan;
    public event TrickEnded OnTrickEnded;
    /// <summary>
    /// Raised from ProcessBufferedTricks when a signature trick passes ValidToUse but
    /// CanDoSignatureTrick returns false; the trick is then skipped.
    /// </summary>
    public event TrickFailed OnSignatureTrickFailed;
    #endregion
    #region delegate classes
    public class SignatureTrick
    {
        public TrickCardDefinition Signature;
    }

    public delegate void TrickFailed(TrickDef trickDef);

    /// <summary>
    /// Pairs a trick card with the input state that fires it and holds per-instance runtime state:
    /// the performed flag and the handle of the coroutine that drives the trick.
    /// </summary>
    public class TrickDef
    {
        /// <summary>
        /// Passed to ScoreController.AddTrick; GetTrick copies it from the TrickGroup the trick was
        /// built from.
        /// </summary>
        int m_StyleIndex = 0;
        public int StyleIndex { get { return m_StyleIndex; } set { m_StyleIndex = value; } }

        InputController.State m_InputTrigger;
        public InputController.State InputTrigger { get { return m_InputTrigger; } }

        public bool TrickEnabled;
        public float TrickRating;

        public GameObject TierParticles;

        /// <summary>
        /// Throws on a null card. The localised name is looked up once here from TrickName, so a
        /// LocalisationManager instance must already exist.
        /// </summary>
        public TrickDef(TrickCardDefinition cardDef, InputController.State inputState)
        {
            if (cardDef == null)
            {
                throw new Exception("oops!");
            }
            SetCardDefinition(cardDef);
            __trickPerformed = false;
            m_LocalisedName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(TrickData.TrickName);
            m_BalanceRoutine = null;
            m_InputTrigger = inputState;
        }

        public override string ToString()
        {
            return string.Format("[TrickDef] {0}", TrickData.TrickName);
        }

        TrickCardDefinition m_CardDefinition;
        public TrickCardDefinition CardDefinition
        {
            get
            {
                return m_CardDefinition;
            }
        }

        private void SetCardDefinition(TrickCardDefinition card)
        {
            m_CardDefinition = card;
        }

        public TrickData TrickData
        {
            get
            {
                return CardDefinition.TrickData;
            }
        }

        bool __trickPerformed;

        Coroutine m_BalanceRoutine;

        /// <summary>
        /// Getter and setter share one name; the bool overload has side effects on the controller.
        /// </summary>
        internal bool __TrickPerformed()
        {
            return __trickPerformed;
        }
        /// <summary>
        /// True makes this trick the controller's active trick. False tears it down: it hides tier
        /// particles, stops the air animation states, releases the active slot and lock if they
        /// belong to this trick, and stops its coroutine.
        /// </summary>
        internal void __TrickPerformed(bool state)
        {
            __trickPerformed = state;

            if (state)
            {
                // Order matters: EndActiveTrick runs __TrickPerformed(false) on the previous
                // trick, and that clears m_ActiveTrick. Assigning first would make it end this new
                // trick instead.
                SingletonMonoBehaviour<TrickController>.Instance.EndActiveTrick();
                SingletonMonoBehaviour<TrickController>.Instance.m_ActiveTrick = this;
            }
            else
            {
                if (TierParticles != null)
                {
                    if (TierParticles.activeInHierarchy)
                    {
                        TierParticles.SetActive(false);
                    }
                }
                // Both the plain and the QP state are stopped, since GetAirTrickAnimationName may
                // have started either one.
                if (TrickData.Type == global::TrickData.TrickType.Air)
                {
                    //stop any other tricks in the queue.
                    float normalisedTimeForAirTrick = 0;
                    var anim1 = SingletonMonoBehaviour<TrickController>.Instance.m_Player.m_MiderelAnimationManager.GetAnimationState(string.Format("Miderel#" + TrickData.AnimName + ""));
                    if (anim1 != null)
                    {
                        normalisedTimeForAirTrick = Mathf.Max(normalisedTimeForAirTrick, anim1.normalizedTime);
                        anim1.weight = 0;
                        anim1.enabled = false;
                    }

                    var anim2 = SingletonMonoBehaviour<TrickController>.Instance.m_Player.m_MiderelAnimationManager.GetAnimationState(string.Format("Miderel#" + TrickData.AnimName + " QP"));
                    if (anim2 != null)
                    {
                        normalisedTimeForAirTrick = Mathf.Max(normalisedTimeForAirTrick, anim2.normalizedTime);
                        anim2.weight = 0;
                        anim2.enabled = false;
                    }
                }

                // Only the trick that still holds the active slot clears it and unlocks input, so
                // ending an older trick leaves a newer active trick untouched.
                if (SingletonMonoBehaviour<TrickController>.Instance.m_ActiveTrick == this)
                {
                    SingletonMonoBehaviour<TrickController>.Instance.m_ActiveTrick = null;
                    SingletonMonoBehaviour<TrickController>.Instance.m_TricksLocked = false;
                }

                // Clearing the handle matters because ValidToUse rejects any trick whose coroutine
                // handle is set.
                if (m_BalanceRoutine != null)
                {
                    SingletonMonoBehaviour<TrickController>.Instance.StopCoroutine(m_BalanceRoutine);
                    m_BalanceRoutine = null;
                }
            }
        }

        string m_LocalisedName;
        public string LocalisedName
        {
            get
            {
                return m_LocalisedName;
            }
        }

        /// <summary>
        /// ALL_ENABLED overrides the per-card TrickEnabled flag, and a trick whose coroutine is
        /// still running can never start again. The rules then depend on TrickType: air needs
        /// AirTricksEnabled, and during a quarter-pipe jump also its trick window; grind needs the
        /// player grinding and this trick not already performed; manual needs the player on the
        /// ground, not grinding, manuals on, air tricks off and no manual already active; wall
        /// grind needs one available and none active.
        /// </summary>
        public bool ValidToUse(PlayerController player)
        {
            if (!ALL_ENABLED && !TrickEnabled)
            {
                return false;
            }

            if (m_BalanceRoutine != null)
            {
                return false;
            }

            switch (TrickData.Type)
            {
                case global::TrickData.TrickType.Air:
                    {
                        return SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled && (!SingletonMonoBehaviour<TrickController>.Instance.m_QuaterPipeController.IsJumpInProgress || SingletonMonoBehaviour<TrickController>.Instance.m_QuaterPipeController.WithinTrickWindow);
                    }
                case global::TrickData.TrickType.Grind:
                    {
                        return player.GrindState && !__TrickPerformed();
                    }
                case global::TrickData.TrickType.Manual:
                    {
                        return player.OnGround && !player.GrindState && SingletonMonoBehaviour<TrickController>.Instance.ManualsEnabled
                                && !SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled
                                && (SingletonMonoBehaviour<TrickController>.Instance.m_ActiveTrick == null || SingletonMonoBehaviour<TrickController>.Instance.m_ActiveTrick.TrickData.Type != global::TrickData.TrickType.Manual)
                                ;
                    }
                case global::TrickData.TrickType.WallGrind:
                    {
                        return player.WallGrindAvailable && !player.WallGrindActive;
                    }
                default:
                    {
                        // Any TrickType not listed above throws, so a card with another type
                        // throws once it is checked here.
                        throw new System.NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Marks this trick active first, then starts it according to its type; the ProSkater perk
        /// is triggered for every type, including the default branch.
        /// </summary>
        public void PerformTrick(PlayerController player)
        {
            __TrickPerformed(true);
            AnimationState anim;
            switch (TrickData.Type)
            {
                case global::TrickData.TrickType.Grind:
                    {
                        var grouping = player.m_MiderelAnimationManager.FindAnimation(string.Format("{0}", TrickData.AnimName));
                        var item = grouping.anim;
                        float defaultSpeed = item.m_Speed;
                        float speed2 = defaultSpeed;
                        item.m_Speed = defaultSpeed;

                        // The queue check uses the name with the player's prefix from
                        // GetTrickAnimationName, while the play call uses the bare AnimName; only
                        // GRIND_SWIZZLE passes true as the last argument.
                        if (!player.m_MiderelAnimationManager.IsAnimInQueue(SingletonMonoBehaviour<TrickController>.Instance.GetTrickAnimationName(TrickData.AnimName, null), true))
                        {
                            player.m_MiderelAnimationManager.PlayAnimation(string.Format("{0}", TrickData.AnimName), false, true, TrickData.AnimName.Equals("GRIND_SWIZZLE"));
                        }
                        // Grind points are not added here: BalanceRoutine calls AddTrickScore once
                        // the animation passes NormalizedTimeBlock, whereas air and manual tricks
                        // score at once.
                        m_BalanceRoutine = SingletonMonoBehaviour<TrickController>.Instance.StartCoroutine(SingletonMonoBehaviour<TrickController>.Instance.BalanceRoutine(this));

                        var bornToGrind = SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_BornToGrind), null);

                        // Tier particles go on the GRINDTIER bone parent only when BornToGrind did
                        // not trigger and that perk has no particles of its own; if the bone
                        // parent is missing, ObjectAttach returns false and the particles stay
                        // off.
                        if (!bornToGrind && TierParticles != null && !SingletonMonoBehaviour<PerkController>.Instance.PerkContainsParticles(typeof(Perk_BornToGrind)))
                        {
                            if (SingletonMonoBehaviour<TrickController>.Instance.ObjectAttach(TierParticles.transform, "GRINDTIER"))
                            {
                                TierParticles.SetActive(true);
                            }
                        }

                        item.m_Speed = speed2;
                        break;
                    }
                case global::TrickData.TrickType.Air:
                    {
                        // The QP variant is used only during a quarter-pipe jump and only if such
                        // a state exists.
                        string trickAnimationName = SingletonMonoBehaviour<TrickController>.Instance.GetAirTrickAnimationName(TrickData);
                        var grouping = player.m_MiderelAnimationManager.FindAnimation(trickAnimationName);
                        var item = grouping.anim;
                        float defaultSpeed = item.m_Speed;

                        anim = player.m_MiderelAnimationManager.GetAnimationState(trickAnimationName);
                        // The state is restarted from time 0 at full weight. ClampForever holds
                        // the last frame instead of stopping or wrapping, so AirTrickRoutine can
                        // see normalizedTime reach 1.
                        anim.layer = 15;
                        anim.weight = 1;
                        anim.enabled = true;
                        anim.speed = defaultSpeed;
                        anim.normalizedTime = 0;
                        anim.wrapMode = WrapMode.ClampForever;

                        AddTrickScore();

                        // AirTrickRoutine then drives the weight and the lock, and ends the trick
                        // when the animation completes.
                        m_BalanceRoutine = SingletonMonoBehaviour<TrickController>.Instance.StartCoroutine(SingletonMonoBehaviour<TrickController>.Instance.AirTrickRoutine(this));
                        break;
                    }
                case global::TrickData.TrickType.Manual:
                    {
                        AddTrickScore();
                        player.PlayAnimation(TrickData.AnimName);
                        SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_TwoWheels), null);
                        // Closing the window stops Update from counting it down and ending the
                        // combo while the manual runs.
                        SingletonMonoBehaviour<TrickController>.Instance.ClearManualTimeWindow();
                        break;
                    }
                default:
                    break;
            }

            SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_ProSkater), null);
        }

        /// <summary>
        /// Points are the card's immediate points plus, for grinds, the BornToGrind bonus. The
        /// multiplier starts at 1 and adds the Heaven multiplier for air tricks and the Sensei
        /// multiplier for all types. Example: 100 points, Heaven 0.5, Sensei 0.25 gives 100 × 1.75
        /// = 175.
        /// </summary>
        public void AddTrickScore()
        {
            float immediatePoints = CardDefinition.GetImmediatePoints();
            float mult = 1;

            if (TrickData.Type == global::TrickData.TrickType.Grind)
            {
                // For grinds the bonus is added to the points, not the multiplier: 100 plus a
                // bonus of 20, with Sensei 0.25, gives 120 × 1.25 = 150.
                SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_BornToGrind), null);
                immediatePoints += SingletonMonoBehaviour<PerkController>.Instance.GetScoreBonus(typeof(Perk_BornToGrind));
            }
            else if (TrickData.Type == global::TrickData.TrickType.Air)
            {
                var hasHeaven = SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_Heaven), null);
                mult += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier(typeof(Perk_Heaven));

                // Same rule as for grinds, using the Heaven perk and the AIRTIER bone parent.
                if (!hasHeaven && TierParticles != null && !SingletonMonoBehaviour<PerkController>.Instance.PerkContainsParticles(typeof(Perk_Heaven)))
                {
                    if (SingletonMonoBehaviour<TrickController>.Instance.ObjectAttach(TierParticles.transform, "AIRTIER"))
                    {
                        TierParticles.SetActive(true);
                    }
                }
            }

            var msg = new Perk_SenseiData()
            {
                TrickText = TrickData.TrickName
            };

            // Sensei is triggered on every scored trick with the unlocalised trick name, before
            // its multiplier is read.
            SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk(typeof(Perk_Sensei), msg);
            mult += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier(typeof(Perk_Sensei));

            SingletonMonoBehaviour<ScoreController>.Instance.AddTrick(LocalisedName, immediatePoints * mult, StyleIndex, CardDefinition);
        }
    }
    #endregion

    #region editor variables
    [SerializeField]
    [HeaderAttribute("~ General ~")]
    InputController m_InputController;

    /// <summary>
    /// The style index and tier particle objects are set per category in the inspector. Every
    /// TrickDef built from one group holds the same particle GameObjects, so tearing down one trick
    /// hides particles another trick turned on.
    /// </summary>
    [Serializable]
    public class TrickGroup
    {
        public TrickGroup()
        {

        }

        [SerializeField]
        [LabelStyle(false)]
        int m_LabelStyle;

        public int Style { get { return m_LabelStyle; } }

        [SerializeField]
        GameObject m_GrindTierParticles;

        public GameObject GrindTierParticles { get { return m_GrindTierParticles; } }

        [SerializeField]
        GameObject m_AirTierParticles;

        public GameObject AirTierParticles { get { return m_AirTierParticles; } }

        /// <summary>
        /// Only objects that are active in the hierarchy are turned off; null slots are skipped.
        /// </summary>
        public void DisableTierParticles()
        {
            if (m_GrindTierParticles != null)
            {
                if (m_GrindTierParticles.activeInHierarchy)
                {
                    m_GrindTierParticles.SetActive(false);
                }
            }

            if (m_AirTierParticles != null)
            {
                if (m_AirTierParticles.activeInHierarchy)
                {
                    m_AirTierParticles.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Each slot holds one card per direction; GetValidTricksFromGroup skips empty slots.
    /// </summary>
    public class TrickLoadout
    {
        public TrickCardDefinition Up;
        public TrickCardDefinition Down;
        public TrickCardDefinition Left;
        public TrickCardDefinition Right;

        /// <summary>
        /// Adds the slots in Up, Down, Left, Right order, including any null slots.
        /// </summary>
        public void AddToList(ref List<TrickCardDefinition> list)
        {
            list.Add(Up);
            list.Add(Down);
            list.Add(Left);
            list.Add(Right);
        }
    }

    [SerializeField]
    PlayerController m_Player;

    [SerializeField]
    internal QuarterPipeController m_QuaterPipeController;

    [SerializeField]
    RagdollController m_Ragdoll;

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_SfxPerfectAir;

    #region audio
    [SerializeField]
    FFPooledAudio.FFSoundMarker m_CommonTrickSound;

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_UncommonTrickSound;

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_RareTrickSound;

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_EpicTrickSound;

    [SerializeField]
    FFPooledAudio.FFSoundMarker m_LegendaryTrickSound;
    #endregion

    #region trick controlling variables
    [SerializeField]
    [HeaderAttribute("~ Trick Control Variables ~")]
    float m_GrindWindow;      //amount of time after leaving the ground to trigger a grind trick.

    /// <summary>
    /// StartManualWindow halves this while manuals are enabled: 0.6 gives 0.3 seconds.
    /// </summary>
    [SerializeField]
    float m_ManualWindow;     //amount of time after hitting the ground to trigger a perfect manual

    [SerializeField]
    bool m_AllowManualBalanceLanding = false; //Manual tricks can land if balance roughly matches

    [SerializeField]
    string m_SkateboardBoneName;

    [SerializeField]
    float m_ManualBailForce; //amount of force to apply to skateboard ragdoll when manual balance is off.

    /// <summary>
    /// Evaluated at the air animation's normalized time to give its weight, before m_AirTrickWeight
    /// scales it.
    /// </summary>
    [SerializeField]
    AnimationCurve m_AirTrickBlending;

    /// <summary>
    /// FadeOutRoutine lowers this toward 0, and FadeOutTricksExtremelyQuickly puts it back to 1
    /// whenever a trick begins.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    float m_AirTrickWeight = 1; //for fading them out.

    /// <summary>
    /// These public toggles are registered as debug toggles in Start; AnyTimeSignature makes
    /// CanDoSignatureTrick pass whatever the score state.
    /// </summary>
    public bool AnyTimeAirTricks = true;

    public bool AnyTimeAirTricksForgivableGrinds = false;

    public bool AnyTimeSignature = false;

    [SerializeField]
    float m_MinimumGestureScore = 0.15f;

    [SerializeField]
    float m_AirTrickFadeOutTime = 0.2f;

    /// <summary>
    /// Scales the centre-pose weight in SetBalance(float): a balance of 0.6 with 0.5 here gives
    /// weight 0.3.
    /// </summary>
    [SerializeField]
    float m_BalanceWeight;
    #endregion

    #region grind particles
    /// <summary>
    /// SetGrindParticlesActive parents this root to the trick's particle anchor bone, and Update
    /// re-aims it every frame while the particles are active.
    /// </summary>
    [Header("~ GrindParticles ~")]
    [SerializeField]
    Transform m_GrindParticlesRoot;

    [FormerlySerializedAs("m_GrindParticles")]
    [SerializeField]
    GameObject m_BasicGrindParticles;
    #endregion

    #region trick variables
    [SerializeField]
    [Header("~ Tricks ~")]
    TrickGroup m_NormalTrickGroup;

    [SerializeField]
    TrickGroup m_SignatureTrickGroup;

    [SerializeField]
    TrickGroup m_ManualTrickGroup;

    [Space(10)]
    [SerializeField]
    private TrickCardDefinition m_DefaultGrindCard;

    [SerializeField]
    private TrickCardDefinition m_DefaultManualCard;

    [SerializeField]
    private TrickCardDefinition m_DefaultManualReverseCard;

    /// <summary>
    /// Style index given to the default grind trick built in InitialiseTrickLoadout.
    /// </summary>
    [SerializeField]
    [LabelStyle(true)]
    int m_DefaultStyle;

    /// <summary>
    /// ProcessBufferedTricks skips any trick whose trigger is not in this list. Start and
    /// RestoreAllInputMethods replace it with all six states, and the ForceSelect methods narrow
    /// it.
    /// </summary>
    public List<InputController.State> EnabledInputs;
    #endregion

    #region debug
    [SerializeField]
    [Header("~ Debug ~")]
    bool m_DebugShowManualWindow;

    [SerializeField]
    bool m_DebugShowKickerRamp;
    #endregion
    #endregion

    #region member variables
    private BalanceControl m_BalanceControl;

    /// <summary>
    /// While true, ProcessBufferedTricks ignores all input. The grind and air coroutines set it
    /// until their trick passes NormalizedTimeBlock; Reset, landing and tearing down the active
    /// trick clear it.
    /// </summary>
    private bool m_TricksLocked;

    /// <summary>
    /// Seconds left in which a manual may start; Update counts it down only when no trick is active
    /// and the player is on the ground.
    /// </summary>
    private float m_ManualTimeWindow = 0;

    bool m_ActiveTrickCompleteEnough = false;
    /// <summary>
    /// True when no trick is active or the active one has passed its locked part.
    /// </summary>
    public bool ActiveTrickCompleteEnough { get { return m_ActiveTrick == null || !m_TricksLocked; } }

    /// <summary>
    /// Internal because TrickDef.__TrickPerformed sets and clears it directly.
    /// </summary>
    internal TrickDef m_ActiveTrick;

    /// <summary>
    /// Fallback grind trick that StartGrinding uses when no grind was queued in the air.
    /// </summary>
    private TrickDef m_GrindBufferTrick;
    private TrickDef m_WallGrindBufferTrick;
    private TrickDef m_WallGrindReverseBufferTrick;
    /// <summary>
    /// Filled and emptied within a single ProcessControlInput call, so presses never carry over to
    /// a later call.
    /// </summary>
    private List<TrickDef> m_BufferedInputTricks = new List<TrickDef>();

    private TrickDef[] m_NormalTricks;
    public TrickDef[] NormalTricks
    {
        get
        {
            return m_NormalTricks;
        }
    }

    TrickDef[] m_ManualTricks;
    TrickDef[] m_SignatureTricks;

    Coroutine m_AirTrickFadeCo;

    /// <summary>
    /// Holds a grind trick pressed in the air; StartGrinding uses it. A later airborne press
    /// replaces it.
    /// </summary>
    TrickDef m_QueuedManualBuffer;
    /// <summary>
    /// Holds a manual trick pressed in the air, or one set by ForceManualBuffer; OnPlayerLanded
    /// starts it on landing.
    /// </summary>
    TrickDef m_QueuedAirExtensionBuffer;

    AnimationManager m_MiderelAM;
    /// <summary>
    /// Non-null while the player is on a flyoff ramp; TriggerFlyoffJump casts it to BoxCollider and
    /// reads AirTrickSettings from it.
    /// </summary>
    private Collider m_CurrentFlyoffTrigger;

    bool m_AirTricksEnabled;

    /// <summary>
    /// The four balance-pose states are fetched once by CacheAnimations on the first SetBalance or
    /// ResetBalance call.
    /// </summary>
    AnimationState m_BackWeight;
    AnimationState m_FrontWeight;
    AnimationState m_MuteBackWeight;
    AnimationState m_MuteFrontWeight;


    public bool TricksLocked { get { return m_TricksLocked; } }
    public TrickDef ActiveTrick { get { return m_ActiveTrick; } }

    public bool OnFlyoffRamp { get { return m_CurrentFlyoffTrigger != null; } }

    public bool AirTricksEnabled { get { return m_AirTricksEnabled; } set { m_AirTricksEnabled = value; } }

    bool m_ManualsEnabled = true;
    public bool ManualsEnabled { get { return m_ManualsEnabled; } set { m_ManualsEnabled = value; } }

    /// <summary>
    /// Built by CharacterCreated; while it is null, ObjectAttach returns false and no particles
    /// attach.
    /// </summary>
    private Dictionary<string, Transform> m_BoneParents;

    private bool m_GrindEffectsActive;

    #endregion
    public TrickDef[] ManualTricks { get { return m_ManualTricks; } }

    public bool AllowManualBalanceLanding { get { return m_AllowManualBalanceLanding; } }

    public TrickCardDefinition DefaultGrindTrickCard { get { return m_DefaultGrindCard; } }

    public bool GrindEffectsActive { get { return m_GrindEffectsActive; } }

    void GrindEffectsEnabled(bool value)
    {
        m_GrindEffectsActive = value;
    }

    /// <summary>
    /// Static, so it holds for every TrickDef; it makes ValidToUse ignore each card's TrickEnabled
    /// flag.
    /// </summary>
    public static bool ALL_ENABLED;

    /// <summary>
    /// Hooks into player travel and character creation, sets the default inputs, finds the balance
    /// control, resets trick state and registers the debug toggles.
    /// </summary>
    void Start()
    {
        SingletonMonoBehaviour<PlayerController>.Instance.OnPlayerTravelled += OnPlayerTravelled;
        EnabledInputs = new List<InputController.State>()
        {
          InputController.State.Left,
          InputController.State.Right,
          InputController.State.Up,
          InputController.State.Down,
          InputController.State.SwipeLeft,
          InputController.State.SwipeRight
        };

        if (m_BalanceControl == null)
        {
            // Passing true searches inactive children too, so the control is found while the HUD
            // is hidden; the HUD page must already exist.
            m_BalanceControl = UISingletonScreen<HUDEndlessPage>.Instance.gameObject.GetComponentInChildren<BalanceControl>(true);
            m_BalanceControl.SetupMoonbugControls();
        }

        SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += CharacterCreated;
        // Runs before any loadout exists; with no active trick, its EndActiveTrick call does
        // nothing.
        Reset();
        MoonBug.AddToggle(-1, "Enable All Tricks", ALL_ENABLED, (bool a) => ALL_ENABLED = a);
        MoonBug.AddToggle(-1, "AnyTimeSignature", AnyTimeSignature, (bool a) => AnyTimeSignature = a);
        MoonBug.AddToggle(-1, "AnyTimeAirTricks", AnyTimeAirTricks, (bool a) => AnyTimeAirTricks = a);
        MoonBug.AddToggle(-1, "AnyTimeAirTricksForgivableGrinds", AnyTimeAirTricksForgivableGrinds, (bool a) => AnyTimeAirTricksForgivableGrinds = a);
    }

    /// <summary>
    /// Normal tricks come from the primary then the secondary loadout, and that order matters:
    /// ProcessControlInput buffers in array order and the first valid trick wins, so a primary
    /// trick beats a secondary one on the same input. Manual tricks use only the default cards in
    /// the Left and Right slots.
    /// </summary>
    public void InitialiseTrickLoadout(TrickLoadout primaryNormal, TrickLoadout secondaryNormal)
    {
        var normalTricks1 = GetValidTricksFromGroup(m_NormalTrickGroup, primaryNormal);
        var normalTricks2 = GetValidTricksFromGroup(m_NormalTrickGroup, secondaryNormal);

        // Example: a primary with Up and Left and a secondary with Down give [primary Up, primary
        // Left, secondary Down].
        m_NormalTricks = normalTricks1.Concat(normalTricks2).ToArray();
        m_ManualTricks = GetValidTricksFromGroup(m_ManualTrickGroup, new TrickLoadout()
        {
            Left = m_DefaultManualCard,
            Right = m_DefaultManualReverseCard,
        });

        //grind trick
        m_GrindBufferTrick = new TrickDef(m_DefaultGrindCard, InputController.State.Left)
        {
            StyleIndex = m_DefaultStyle
        };

        // The signature array holds only the default grind trick, so CheckForTrickCards unlocks
        // that trick through it.
        m_SignatureTricks = new TrickDef[] { m_GrindBufferTrick };
    }

    /// <summary>
    /// Checks normal tricks only; the loadout must be initialised first or the array is null.
    /// </summary>
    public bool HasSignatureTrickLoaded()
    {
        for (int i = 0; i < m_NormalTricks.Length; i++)
        {
            if (m_NormalTricks[i].CardDefinition.Signature)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When the manual window runs out, the balance control is reset and hidden, the window is
    /// cleared and the combo ends with false. While the basic grind particles are active, their
    /// root is also turned to face opposite the rig's forward direction.
    /// </summary>
    void Update()
    {
        // Time in the air or during any active trick does not count: a 0.3 second window opened on
        // landing is used up only while nothing is active on the ground.
        if (m_ManualTimeWindow > 0 && m_ActiveTrick == null && m_Player.OnGround)
        {
            m_ManualTimeWindow -= Time.deltaTime;

            if (m_ManualTimeWindow <= 0)
            {
                if (m_DebugShowManualWindow)
                {
                    MoonBugHelper.Log(string.Format("[{0}] Failed manual buffer", Time.frameCount));
                }

                HideBalanceControl(true);
                ClearManualTimeWindow();
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo(false);
            }
        }

        if (m_BasicGrindParticles.activeInHierarchy)
        {
            m_GrindParticlesRoot.rotation = Quaternion.LookRotation(-SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelRigTransformRoot.forward, Vector3.up);
        }
    }

    public void TryEndBalance()
    {
        HideBalanceControl(true);
        ClearManualTimeWindow();
    }

    void HideBalanceControl(bool reset)
    {
        if (m_BalanceControl != null)
        {
            if (reset)
            {
                m_BalanceControl.ResetBalance();
            }
            m_BalanceControl.Hide();
        }
    }

    /// <summary>
    /// With skipUnlock the balance value is reset before the control hides; without it the control
    /// only hides. Either way the active trick ends, the lock and flyoff ramp clear, air tricks
    /// switch off, manuals switch on and grind particles stop.
    /// </summary>
    public void Reset(bool skipUnlock = false)
    {
        EndActiveTrick();
        GrindEffectsEnabled(false);
        if (skipUnlock)
        {
            HideBalanceControl(true);
        }
        else
        {
            HideBalanceControl(false);
        }

        ClearManualTimeWindow();
        m_TricksLocked = false;
        m_CurrentFlyoffTrigger = null;

        AirTricksEnabled = false;
        ManualsEnabled = true;

        DisableGrindParticles();
    }

    public bool HasQuarterPipeAnimation(TrickData trickData)
    {
        return m_Player.m_MiderelAnimationManager.GetAnimationState(string.Format("Miderel#{0} QP", trickData.AnimName)) != null;
    }

    /// <summary>
    /// For an AnimName of Flip this gives Miderel#Flip QP during a quarter-pipe jump when that
    /// state exists, and Miderel#Flip otherwise.
    /// </summary>
    public string GetAirTrickAnimationName(TrickData trickData)
    {
        if (m_QuaterPipeController.IsJumpInProgress && HasQuarterPipeAnimation(trickData))
        {
            return string.Format("Miderel#{0} QP", trickData.AnimName);
        }
        else
        {
            return string.Format("Miderel#{0}", trickData.AnimName);
        }
    }

    /// <summary>
    /// Returns the first trick matching both type and trigger, or null if none matches.
    /// </summary>
    public TrickDef GetTrickFromCollection(TrickDef[] tricks, TrickData.TrickType trickType, InputController.State state)
    {
        for (int i = 0; i < tricks.Length; i++)
        {
            if (tricks[i].TrickData.Type == trickType && tricks[i].InputTrigger == state)
            {
                return tricks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// m_MiderelAM is assigned in CharacterCreated, so this needs a character to exist.
    /// </summary>
    void PlayTrickAnimation(string animName, bool instant)
    {
        if (instant)
        {
            m_MiderelAM.PlayAnimationInstant(animName, true);
        }
        else
        {
            m_MiderelAM.PlayAnimation(animName, false, true, true);
        }
    }

    /// <summary>
    /// Searches normal tricks before manual tricks and returns the first name match; the signature
    /// array is not searched.
    /// </summary>
    public TrickDef GetTrick(string name)
    {
        for (int i = 0; i < NormalTricks.Length; i++)
        {
            if (NormalTricks[i].TrickData.TrickName.Equals(name))
            {
                return NormalTricks[i];
            }
        }

        for (int i = 0; i < m_ManualTricks.Length; i++)
        {
            if (m_ManualTricks[i].TrickData.TrickName.Equals(name))
            {
                return m_ManualTricks[i];
            }
        }

        return null;
    }

    public TrickDef GetNormalTrick(string name)
    {
        for (int i = 0; i < m_NormalTricks.Length; i++)
        {
            if (m_NormalTricks[i].TrickData.TrickName.Equals(name))
            {
                return m_NormalTricks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A running window is never extended or restarted. A new one lasts half of m_ManualWindow
    /// while manuals are enabled and all of it otherwise: 0.4 gives 0.2 or 0.4 seconds.
    /// </summary>
    void StartManualWindow()
    {
        if (m_ManualTimeWindow <= 0)
        {
            m_ManualTimeWindow = m_ManualWindow * (ManualsEnabled ? 0.5f : 1);
        }

        if (m_DebugShowManualWindow)
        {
            MoonBugHelper.Log(string.Format("[{0}] Start manual window {1}", Time.frameCount, m_ManualTimeWindow));
        }
    }

    /// <summary>
    /// Zero stops the Update countdown and makes ProcessBufferedTricks reject manual tricks.
    /// </summary>
    public void ClearManualTimeWindow()
    {
        m_ManualTimeWindow = 0;

        if (m_DebugShowManualWindow)
        {
            MoonBugHelper.Log(string.Format("[{0}] Clear manual window", Time.frameCount));
        }
    }

    public bool CanDoSignatureTrick()
    {
        return SingletonMonoBehaviour<ScoreController>.Instance.SignatureTrickAvailable || AnyTimeSignature;
    }

    /// <summary>
    /// The ForceSelect methods modify the list in place; passing an empty array turns off every
    /// input.
    /// </summary>
    public void ForceSelectInputMethod(InputController.State inputState)
    {
        EnabledInputs.Clear();
        EnabledInputs.Add(inputState);
    }

    public void ForceSelectInputMethods(InputController.State[] inputState)
    {
        EnabledInputs.Clear();
        EnabledInputs.AddRange(inputState);
    }

    /// <summary>
    /// Swaps in a new list, so code holding the old EnabledInputs reference does not see the
    /// change.
    /// </summary>
    public void RestoreAllInputMethods()
    {
        EnabledInputs = new List<InputController.State>()
        {
            InputController.State.Left,
            InputController.State.Right,
            InputController.State.Up,
            InputController.State.Down,
            InputController.State.SwipeLeft,
            InputController.State.SwipeRight
        };
    }

    /// <summary>
    /// A null input does nothing. Normal tricks are buffered before manual tricks, in array order,
    /// and the buffer is processed and emptied within the same call.
    /// </summary>
    public void ProcessControlInput(InputController input)
    {
        if (input != null)
        {
            for (int i = 0; i < NormalTricks.Length; i++)
            {
                if (NormalTricks[i] == null)
                {
                    continue;
                }

                if (input.WasActivated(NormalTricks[i].InputTrigger))
                {
                    m_BufferedInputTricks.Add(NormalTricks[i]);
                }
            }

            for (int i = 0; i < m_ManualTricks.Length; i++)
            {
                if (m_ManualTricks[i] == null)
                {
                    continue;
                }

                if (input.WasActivated(m_ManualTricks[i].InputTrigger))
                {
                    m_BufferedInputTricks.Add(m_ManualTricks[i]);
                }
            }

            ProcessBufferedTricks();
            ClearBufferedInputTricks();
        }
    }

    public void ClearBufferedInputTricks()
    {
        m_BufferedInputTricks.Clear();
    }

    /// <summary>
    /// Returns at once while tricks are locked. Otherwise the buffered tricks are tried in order:
    /// disabled inputs are skipped, reverse alternatives are swapped in, unusable airborne presses
    /// are queued, manuals need an open window and signatures need CanDoSignatureTrick. The first
    /// trick that passes every check is begun.
    /// </summary>
    public void ProcessBufferedTricks()
    {
        if (m_TricksLocked)
        {
            return;
        }

        TrickDef toDo = null;

        for (int i = 0; i < m_BufferedInputTricks.Count; i++)
        {
            if (!EnabledInputs.Contains(m_BufferedInputTricks[i].InputTrigger))
            {
                continue;
            }

            // In reverse mode this may replace the trick with its named reverse alternative,
            // looked up by name in the normal and manual lists.
            TrickDef validTrick = GetReverseAlternativeIfNecessary(m_BufferedInputTricks[i]);
            if (!validTrick.ValidToUse(m_Player))
            {
                // Only airborne presses are queued; on the ground an unusable trick is simply
                // dropped.
                if (!m_Player.OnGround)
                {
                    if (validTrick.TrickData.Type == TrickData.TrickType.Grind)
                    {
                        m_QueuedManualBuffer = validTrick;
                    }
                    else if (validTrick.TrickData.Type == TrickData.TrickType.Manual)
                    {
                        m_QueuedAirExtensionBuffer = validTrick;
                    }
                }
                continue;
            }

            // A manual needs the window that landing or ending a grind opens, even when ValidToUse
            // passes.
            if (validTrick.TrickData.Type == TrickData.TrickType.Manual && m_ManualTimeWindow <= 0)
            {
                continue;
            }

            if (validTrick.CardDefinition.Signature && !CanDoSignatureTrick())
            {
                if (OnSignatureTrickFailed != null)
                {
                    OnSignatureTrickFailed.Invoke(validTrick);
                }
                continue;
            }

            toDo = validTrick;
            break;
        }

        if (toDo != null)
        {
            if (!TryBeginTrick(toDo))
            {
                toDo = null;
            }
        }
    }

    /// <summary>
    /// Returns false without side effects when the trick is not usable. The check runs while the
    /// old trick is still active, so a manual cannot replace a running manual.
    /// </summary>
    bool TryBeginTrick(TrickDef def)
    {
        if (!def.ValidToUse(m_Player))
        {
            return false;
        }
        EndActiveTrick();

        if (m_BalanceControl != null && def.TrickData.Type == TrickData.TrickType.Manual)
        {
            // The balance control is shown only for manuals and only if it was found in Start.
            m_BalanceControl.Show(false, def.TrickData.OnNose, SetBalance);
        }

        DisableGrindParticles();

        def.PerformTrick(m_Player);

        // Starting any trick drops both airborne queues so neither fires later.
        m_QueuedAirExtensionBuffer = null;
        m_QueuedManualBuffer = null;

        // Cancels any air fade and restores full weight, so the new trick's animation is not faded
        // out.
        FadeOutTricksExtremelyQuickly();
        if (def.CardDefinition.Signature)
        {
            // A signature trick resets the score controller with both flags false as it starts.
            SingletonMonoBehaviour<ScoreController>.Instance.Reset(false, false);
        }

        // Rarities not listed play no sound.
        switch (def.CardDefinition.TrickRarity)
        {
            case eTrickRarity.Common:
                m_CommonTrickSound.Play();
                break;
            case eTrickRarity.Uncommon:
                m_UncommonTrickSound.Play();
                break;
            case eTrickRarity.Rare:
                m_RareTrickSound.Play();
                break;
            case eTrickRarity.Epic:
                m_EpicTrickSound.Play();
                break;
            case eTrickRarity.Legendary:
                m_LegendaryTrickSound.Play();
                break;
            default:
                break;
        }

        if (OnTrickBegan != null)
        {
            OnTrickBegan(def);
        }

        return true;
    }

    /// <summary>
    /// Only one fade runs at a time. The handle stays set after the fade ends and is cleared only
    /// by FadeOutTricksExtremelyQuickly, which runs when the next trick begins.
    /// </summary>
    public void FadeOutAirTricks()
    {
        if (m_AirTrickFadeCo == null)
        {
            m_AirTrickFadeCo = StartCoroutine(FadeOutRoutine(m_AirTrickFadeOutTime));
        }
    }

    void FadeOutTricksExtremelyQuickly()
    {
        if (m_AirTrickFadeCo != null)
        {
            StopCoroutine(m_AirTrickFadeCo);
            m_AirTrickFadeCo = null;
        }
        m_AirTrickWeight = 1;
    }

    /// <summary>
    /// Lowers the weight linearly from its current value: weight 1 over 0.2 seconds gives a rate of
    /// 5 per second, reaching 0 after about 0.2 seconds, clamped so it never goes below 0.
    /// </summary>
    IEnumerator FadeOutRoutine(float fadeoutTime)
    {
        float FADEOUTRATE = m_AirTrickWeight / fadeoutTime;
        while (m_AirTrickWeight > 0)
        {
            m_AirTrickWeight -= Time.deltaTime * FADEOUTRATE;
            if (m_AirTrickWeight < 0)
            {
                m_AirTrickWeight = 0;
            }
            // WaitForSeconds(0) lets one frame pass per step.
            yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// The balance control hides without resetting its value. A grind queued in the air is used
    /// only if it is still usable and signature rules allow it; otherwise the default grind trick
    /// starts. Both queues are cleared afterwards either way.
    /// </summary>
    public void StartGrinding()
    {
        HideBalanceControl(false);

        TrickDef trickDef;        
        if (m_QueuedManualBuffer != null 
            && m_QueuedManualBuffer.ValidToUse(m_Player) 
            && !(m_QueuedManualBuffer.CardDefinition.Signature && !CanDoSignatureTrick()))
        {
            trickDef = m_QueuedManualBuffer;
        }
        else
        {
            trickDef = m_GrindBufferTrick;
        }

        if (!TryBeginTrick(trickDef))
        {
            MoonBugHelper.LogError("Failed to execute intended trick 'StartGrinding'");
        }
        m_QueuedManualBuffer = null;
        m_QueuedAirExtensionBuffer = null;
    }

    /// <summary>
    /// Only ends the active trick if it is a grind, then opens the manual window so a manual can
    /// follow the grind.
    /// </summary>
    public void StopGrinding()
    {
        if (m_ActiveTrick != null && m_ActiveTrick.TrickData.Type == TrickData.TrickType.Grind)
        {
            EndActiveTrick();
            StartManualWindow();
        }
        else
        {
            MoonBugHelper.LogError("Attempting to stop active trick but there was none");
        }
    }

    /// <summary>
    /// Picks the forward or reverse wall-grind trick from GameController.ForwardsMode;
    /// TryBeginTrick's result is not checked.
    /// </summary>
    public void StartWallGrinding()
    {
        TryBeginTrick(SingletonMonoBehaviour<GameController>.Instance.ForwardsMode ? m_WallGrindBufferTrick : m_WallGrindReverseBufferTrick);
        HideBalanceControl(true);
        m_QueuedAirExtensionBuffer = null;
    }

    public void StopWallGrinding(Collider railPath, bool blend = true)
    {
        if (m_ActiveTrick != null)
        {
            EndActiveTrick();
        }
        // LookRotation of forward with up is the identity rotation, so the model's local facing is
        // reset.
        m_Player.m_MiderelTransform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);

        if (blend)
        {
            m_Player.PlayAnimationQueued(PlayerAnimations.Cycle, true);
        }
    }

    /// <summary>
    /// Does nothing while a grind is active. Otherwise the grind queued in the air is dropped. A
    /// queued manual that is usable starts at once, which bypasses the window and signature checks
    /// in ProcessBufferedTricks. If none is usable, the manual window opens, air tricks switch off
    /// and any active trick, such as an air trick still animating, is unlocked and ended.
    /// </summary>
    public void OnPlayerLanded()
    {
        if (ActiveTrick == null || ActiveTrick.TrickData.Type != global::TrickData.TrickType.Grind)
        {
            m_QueuedManualBuffer = null;
            if (m_QueuedAirExtensionBuffer != null && m_QueuedAirExtensionBuffer.ValidToUse(m_Player))
            {
                TryBeginTrick(m_QueuedAirExtensionBuffer);
            }
            else
            {
                StartManualWindow();
                AirTricksEnabled = false;
                if (ActiveTrick != null)
                {
                    m_TricksLocked = false;
                    EndActiveTrick();
                }
            }
            m_QueuedAirExtensionBuffer = null;
            DisableGrindParticles();
        }
    }

    /// <summary>
    /// Jumping cancels an active manual and hides the balance control without resetting its value.
    /// </summary>
    public void OnPlayerJump()
    {
        if (ActiveTrick != null && ActiveTrick.TrickData.Type == global::TrickData.TrickType.Manual)
        {
            EndActiveTrick();
            if (m_BalanceControl != null && m_BalanceControl.Active)
            {
                HideBalanceControl(false);
            }
        }
    }

    /// <summary>
    /// Puts the trick in the slot OnPlayerLanded reads, so it starts on the next landing if usable;
    /// null is ignored.
    /// </summary>
    public void ForceManualBuffer(TrickDef trick)
    {
        if (trick != null)
        {
            m_QueuedAirExtensionBuffer = trick;
        }
    }

    #region Score
    /// <summary>
    /// Adds per-metre points for the active trick when its card gives a positive rate. A wall grind
    /// always qualifies; a grind or manual qualifies only on the ground. The multiplier is 1 plus
    /// RailMaster for grinds plus Sensei: 10 points per metre over 2 metres with RailMaster 0.5 and
    /// Sensei 0 adds 30.
    /// </summary>
    public void OnPlayerTravelled(float dist)
    {
        if (m_ActiveTrick != null && m_ActiveTrick.CardDefinition.GetPointsPerMeter() > 0)
        {
            bool isValidForPointsPerMeterGain = false;
            if (m_ActiveTrick.TrickData.Type == TrickData.TrickType.WallGrind)
            {
                isValidForPointsPerMeterGain = true;
            }
            else if (m_Player.OnGround && (m_ActiveTrick.TrickData.Type == TrickData.TrickType.Grind || m_ActiveTrick.TrickData.Type == TrickData.TrickType.Manual))
            {
                isValidForPointsPerMeterGain = true;
            }

            if (isValidForPointsPerMeterGain)
            {
                float mult = 1;
                if (m_ActiveTrick.TrickData.Type == TrickData.TrickType.Grind)
                {
                    mult += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier(typeof(Perk_RailMaster));
                }
                else if (m_ActiveTrick.TrickData.Type == TrickData.TrickType.Air)
                {
                    mult += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier(typeof(Perk_Heaven));
                }

                mult += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier(typeof(Perk_Sensei));

                SingletonMonoBehaviour<ScoreController>.Instance.AddScore(m_ActiveTrick.CardDefinition.GetPointsPerMeter() * dist * mult, m_ActiveTrick.LocalisedName);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sets the ramp trigger, then plays the crouch pose if jump is held and the cycle pose
    /// otherwise.
    /// </summary>
    public void StartFlyoffRamp(Collider flyoffCollider)
    {
        m_CurrentFlyoffTrigger = flyoffCollider;
        if (m_Player.HoldJumpPressed)
        {
            m_Player.m_MiderelAnimationManager.PlayAnimation(PlayerAnimations.EndlessCrouch, false, true, true);
        }
        else
        {
            m_Player.PlayAnimation(PlayerAnimations.Cycle);
        }
    }

    public void StopFlyoffRamp()
    {
        m_CurrentFlyoffTrigger = null;
    }

    /// <summary>
    /// Gives the player's position along the collider's local Z axis as a fraction: 0 at the low
    /// face and 1 at the high face. Example: centre z 0 and size z 4 put the low face at -2, so a
    /// local z of 1 gives (1 + 2) / 4 = 0.75. The position comes from the player transform.
    /// </summary>
    private float GetNormalisedFlyoffJumpPositionWithinRange(BoxCollider flyoffCollider, Vector3 jumpPosition)
    {
        float playerLocalZ, colliderLowZ, result;
        Vector3 playPosLocal = flyoffCollider.transform.InverseTransformPoint(m_Player.m_MiderelTransform.position);

        playerLocalZ = playPosLocal.z;
        colliderLowZ = flyoffCollider.center.z - (flyoffCollider.size.z * 0.5f);
        result = (playerLocalZ - colliderLowZ) / flyoffCollider.size.z;
        return result;
    }

    AirTrickSettings.FlyOffRegion m_CurrentFlyoffRegion;

    /// <summary>
    /// Ends the active manual and decides between landing and bailing. It lands only when balance
    /// landing is allowed and IsBalanceValueSafe returns true. Landing ends the combo and plays the
    /// cycle pose at once; anything else is a bail.
    /// </summary>
    void SetBalance(int balance)
    {
        if (m_ActiveTrick != null && m_ActiveTrick.TrickData != null && SingletonMonoBehaviour<GameController>.Instance != null && SingletonMonoBehaviour<ScoreController>.Instance != null && m_Player != null)
        {
            bool successfulLand = false;
            if (m_AllowManualBalanceLanding)
            {
                successfulLand = IsBalanceValueSafe(balance, m_ActiveTrick.TrickData.OnNose, SingletonMonoBehaviour<GameController>.Instance.ForwardsMode);
            }
            // Read before EndActiveTrick clears the active trick.
            bool onNose = m_ActiveTrick.TrickData.OnNose;
            EndActiveTrick();
            HideBalanceControl(true);

            SingletonMonoBehaviour<PerkController>.Instance.StopPerk(typeof(Perk_TwoWheels));

            if (successfulLand)
            {
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo(false);
                m_Player.PlayAnimationInstant(PlayerAnimations.Cycle, true);
            }
            else
            {
                if (!onNose) //only on when going for tail
                {
                    // Tail manuals tilt the rig 5 degrees about the left axis and reverse half the
                    // ragdoll's average velocity.
                    m_Player.m_MiderelRigTransformRoot.Rotate(Vector3.left, 5);
                    m_Ragdoll.RecalculateVelocity();
                    m_Ragdoll.ApplyVelocity(m_Ragdoll.GetAverageVelocity() * -0.5f);
                }
                // The board is pushed along the rig's forward direction for tail manuals and
                // backward for nose manuals, with a small upward part.
                Vector3 appliedForce = m_Player.m_MiderelRigTransformRoot.forward * (!onNose ? 1 : -1);
                appliedForce.y = 0.1f;
                m_Ragdoll.SetBoneVelocity(m_SkateboardBoneName, appliedForce);

                m_Player.ObstacleHit("Fall", null, true);
                // Example: with m_ManualBailForce 10, a tail bail gives an impulse of forward × 10
                // with y 1, and a nose bail gives backward × 5 with y 0.5.
                StartCoroutine(ApplyBailForceDelayed(appliedForce * m_ManualBailForce * (!onNose ? 1 : 0.5f)));
            }
        }
    }

    /// <summary>
    /// Waits one frame before looking up the skateboard bone, and skips the impulse if the bone is
    /// not found.
    /// </summary>
    IEnumerator ApplyBailForceDelayed(Vector3 appliedForce)
    {
        yield return null;
        var hitBone = m_Ragdoll.GetRagdollBone(m_SkateboardBoneName);
        if (hitBone != null)
        {
            hitBone.AddForce(appliedForce, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// The current trigger must be a BoxCollider with AirTrickSettings. Its regions run along the
    /// normalised position: bail up to bailArea.jumpRange, good up to that plus goodArea.jumpRange,
    /// perfect beyond. With bail 0.3 and good 0.4, positions 0.2, 0.5 and 0.8 land in bail, good
    /// and perfect. Without perfectBoost, every position falls through to the bail region and the
    /// velocity is returned unchanged.
    /// </summary>
    public float TriggerFlyoffJump(float verticalVelocity, bool perfectBoost)
    {
        BoxCollider bc = m_CurrentFlyoffTrigger as BoxCollider;
        AirTrickSettings flyoffSettings = bc.GetComponent<AirTrickSettings>();

        float flyoffPosition = GetNormalisedFlyoffJumpPositionWithinRange(bc, m_Player.m_MiderelTransform.position);
        if (flyoffPosition > 1.0f || flyoffPosition < 0.0f)
        {
            MoonBug.LogWarning("FlyoffPosition out of bounds!", Application.isEditor);
        }
        MoonBug.Log("FlyoffPosition: " + flyoffPosition, Application.isEditor);

        // The trigger is cleared before the jump, so OnFlyoffRamp reads false from here on; bc
        // keeps the collider for the checks below.
        StopFlyoffRamp();
        AirTricksEnabled = true;
        SingletonMonoBehaviour<PlayerController>.Instance.DoAction(PlayerController.eAction.Jump);

        SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour("KickerFlyOff", true);

        if (flyoffPosition >= (flyoffSettings.bailArea.jumpRange + flyoffSettings.goodArea.jumpRange))
        {
            if (perfectBoost)
            {
                MoonBug.Log("[TrickController] Flyoff in perfect region", Application.isEditor);
                m_CurrentFlyoffRegion = flyoffSettings.perfectArea;
                m_SfxPerfectAir.Play();
                // Only the perfect region plays the perfect sound and fires a score event with the
                // ramp's trick name, score and style.
                ScoreEventTrigger.FireScoreEvent(flyoffSettings.m_Trickname, flyoffSettings.m_Score, flyoffSettings.m_StyleIndex);
                return (verticalVelocity * flyoffSettings.perfectArea.jumpScaleBoostAmount);
            }
        }
        else if (flyoffPosition >= (flyoffSettings.bailArea.jumpRange))
        {
            if (perfectBoost)
            {
                MoonBug.Log("[TrickController] Flyoff in good region", Application.isEditor);
                m_CurrentFlyoffRegion = flyoffSettings.goodArea;
                return (verticalVelocity * flyoffSettings.goodArea.jumpScaleBoostAmount);
            }
        }

        MoonBug.Log("[TrickController] Flyoff in BAIL region", Application.isEditor);
        m_CurrentFlyoffRegion = flyoffSettings.bailArea;
        return verticalVelocity;
    }

    /// <summary>
    /// Reads the region chosen by the last TriggerFlyoffJump; before any flyoff it holds the
    /// field's default value.
    /// </summary>
    public float GetFlyoffZVelocity()
    {
        return m_CurrentFlyoffRegion.targetZVelocity;
    }

    #region player control
    /// <summary>
    /// Turns a balance value into pose weights; it is negated in reverse mode. For a nose manual
    /// the tail-centre pose gets |b| × m_BalanceWeight on layer 1 and the tail pose gets
    /// clamp01(-b) on layer 2, and tail manuals mirror this with the nose poses. Example: b = -0.6
    /// with weight 0.5 gives 0.3 and 0.6; b = 0.6 gives 0.3 and 0.
    /// </summary>
    public void SetBalance(float balance)
    {
        CacheAnimations();
        if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null)
        {
            if (!SingletonMonoBehaviour<GameController>.Instance.ForwardsMode)
            {
                balance *= -1;
            }

            if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.OnNose)
            {
                // Only the centre state is null-checked; the other states come from the same
                // CacheAnimations call.
                if (m_MuteBackWeight != null)
                {
                    m_MuteBackWeight.enabled = true;
                    m_MuteBackWeight.layer = 1;
                    m_MuteBackWeight.weight = Mathf.Abs(balance) * m_BalanceWeight;

                    m_BackWeight.enabled = true;
                    m_BackWeight.layer = 2;
                    m_BackWeight.weight = Mathf.Clamp01(-balance);

                    m_FrontWeight.enabled = false;
                }
            }
            else
            {
                if (m_MuteFrontWeight != null)
                {
                    m_MuteFrontWeight.enabled = true;
                    m_MuteFrontWeight.layer = 1;
                    m_MuteFrontWeight.weight = Mathf.Abs(balance) * m_BalanceWeight;

                    m_FrontWeight.enabled = true;
                    m_FrontWeight.layer = 2;
                    m_FrontWeight.weight = Mathf.Clamp01(balance);

                    m_BackWeight.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Turns off all four balance poses and sets their weights to zero, skipping any that were not
    /// found.
    /// </summary>
    public void ResetBalance()
    {
        CacheAnimations();

        if (m_MuteFrontWeight != null)
        {
            m_MuteFrontWeight.enabled = false;
            m_MuteFrontWeight.weight = 0;
        }

        if (m_MuteBackWeight != null)
        {
            m_MuteBackWeight.enabled = false;
            m_MuteBackWeight.weight = 0;
        }

        if (m_FrontWeight != null)
        {
            m_FrontWeight.enabled = false;
            m_FrontWeight.weight = 0;
        }

        if (m_BackWeight != null)
        {
            m_BackWeight.enabled = false;
            m_BackWeight.weight = 0;
        }
    }
    #endregion

    public void DisableGrindParticles()
    {
        GrindEffectsEnabled(false);
        m_BasicGrindParticles.SetActive(false);
    }

    /// <summary>
    /// Does nothing without an active trick. Four perks are stopped, then the rating and reference
    /// are saved before __TrickPerformed(false) clears the active slot and lock, so OnTrickEnded
    /// listeners see no active trick.
    /// </summary>
    public void EndActiveTrick()
    {
        if (m_ActiveTrick != null)
        {
            if (m_ActiveTrick.TrickData.Type == global::TrickData.TrickType.Grind)
            {
                DisableGrindParticles();
            }

            SingletonMonoBehaviour<PerkController>.Instance.StopPerk(typeof(Perk_ProSkater));
            SingletonMonoBehaviour<PerkController>.Instance.StopPerk(typeof(Perk_TwoWheels));
            SingletonMonoBehaviour<PerkController>.Instance.StopPerk(typeof(Perk_Sensei));
            SingletonMonoBehaviour<PerkController>.Instance.StopPerk(typeof(Perk_Tricky));

            float r = m_ActiveTrick.TrickRating;
            var activeTrick = m_ActiveTrick;
            m_ActiveTrick.__TrickPerformed(false);
            m_ActiveTrick = null;

            if (OnTrickEnded != null)
            {
                OnTrickEnded(activeTrick, r);
            }
        }
    }

    /// <summary>
    /// All three arrays must exist, so this needs InitialiseTrickLoadout first.
    /// </summary>
    public void CheckForTrickCards()
    {
        UnlockTrickCards(m_NormalTricks);
        UnlockTrickCards(m_ManualTricks);
        UnlockTrickCards(m_SignatureTricks);
    }

    public void OnPlayerBailed()
    {
        if (m_BalanceControl != null)
        {
            HideBalanceControl(true);
        }
    }

    /// <summary>
    /// Only in reverse mode or for flyoffs, and only for tricks marked to use an alternative, is
    /// the trick swapped for the one named. The result is null if that name is in neither the
    /// normal nor the manual list.
    /// </summary>
    public TrickDef GetReverseAlternativeIfNecessary(TrickDef trickDef, bool isFlyOff = false)
    {
        //hack to allow for both control schemes reverse versions!
        if (isFlyOff || !SingletonMonoBehaviour<GameController>.Instance.ForwardsMode)
        {
            if (trickDef.TrickData.UseReverseAlternative)
            {
                if (!string.IsNullOrEmpty(trickDef.TrickData.ReverseAlternative))
                {
                    trickDef = GetTrick(trickDef.TrickData.ReverseAlternative);
                }
            }
        }
        return trickDef;
    }

    /// <summary>
    /// A trick is enabled only when a card with its TrickName exists and is owned; anything else
    /// disables it.
    /// </summary>
    void UnlockTrickCards(TrickDef[] trickDefinitions)
    {
        for (int i = 0; i < trickDefinitions.Length; i++)
        {
            CardDefinition cardDef = SingletonMonoBehaviour<CardManager>.Instance.GetCardByTextKey(trickDefinitions[i].TrickData.TrickName);
            trickDefinitions[i].TrickEnabled = cardDef != null && SingletonMonoBehaviour<CardManager>.Instance.IsOwned(cardDef);
        }
    }

    void UnlockTrickCard(TrickDef trickDefinition)
    {
        if (trickDefinition != null)
        {
            CardDefinition cardDef = SingletonMonoBehaviour<CardManager>.Instance.GetCardByTextKey(trickDefinition.TrickData.TrickName);
            trickDefinition.TrickEnabled = cardDef != null && SingletonMonoBehaviour<CardManager>.Instance.IsOwned(cardDef);
        }
    }

    /// <summary>
    /// Bone parents are children of ACC_PARENTS whose names start with "BONE#". Each is keyed by
    /// its name without that prefix, and these keys must match the names passed to ObjectAttach.
    /// Duplicate keys throw.
    /// </summary>
    void CharacterCreated(string charName, Transform charRoot)
    {
        // The dictionary is rebuilt on every character creation, so bone parents from an earlier
        // character are dropped; without ACC_PARENTS it stays empty and every ObjectAttach fails.
        m_MiderelAM = SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelAnimationManager;
        m_BoneParents = new Dictionary<string, Transform>();
        Transform accParent = SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelRigTransformRoot.Find("ACC_PARENTS");
        if (accParent != null)
        {
            for (int i = 0; i < accParent.childCount; i++)
            {
                Transform child = accParent.GetChild(i);
                if (child.name.StartsWith("BONE#"))
                {
                    // Substring(5) removes the five-character prefix, so BONE#GRINDTIER is stored
                    // under GRINDTIER.
                    m_BoneParents.Add(child.name.Substring(5), child);
                }
            }
            Debug.Log("Miderel has " + m_BoneParents.Count + " tricky little bone parents");
        }
    }

    /// <summary>
    /// Runs for grinds. It locks input, adds the score once elapsed time passes animLength ×
    /// NormalizedTimeBlock and then unlocks, and attaches grind particles once 40% of the BALANCE
    /// animation's length has passed. Example: length 1.2 and block 0.5 score at 0.6 seconds; a
    /// BALANCE length of 2 attaches particles at 0.8 seconds; the loop runs for max(1.2, 0.8) = 1.2
    /// seconds. It does not end the trick; StopGrinding does.
    /// </summary>
    IEnumerator BalanceRoutine(TrickDef currentTrick)
    {
        string trickAnimationName = SingletonMonoBehaviour<TrickController>.Instance.GetTrickAnimationName(currentTrick.TrickData.AnimName, null);
        m_TricksLocked = true;
        float animLength = m_Player.m_MiderelAnimationManager.GetAnimationLength(trickAnimationName);

        float normalisedBlockTime = animLength * currentTrick.TrickData.NormalizedTimeBlock;
        float pointsGivenTime = 0;
        bool pointsGiven = false;

        float effectTime = GetBalanceRoutineEffectDelay(currentTrick) * 0.4f;
        // An empty anchor starts the flag as true, so particles are never attached for that trick.
        bool enableGrindEffects = string.IsNullOrEmpty(currentTrick.TrickData.GrindParticleAnchor);

        while (pointsGivenTime < Mathf.Max(animLength, effectTime))
        {
            pointsGivenTime += Time.deltaTime;
            if (pointsGivenTime >= normalisedBlockTime && !pointsGiven)
            {
                pointsGiven = true;
                m_TricksLocked = false;

                currentTrick.AddTrickScore();
            }

            if (pointsGivenTime >= effectTime)
            {
                if (!enableGrindEffects)
                {
                    enableGrindEffects = true;
                    SetGrindParticlesActive(currentTrick);
                }
            }

            yield return null;
        }
    }
    /// <summary>
    /// Input stays locked until the air animation passes NormalizedTimeBlock. The weight follows
    /// the blend curve times the fade weight, and the rating tracks normalized time. At time 1 the
    /// state is turned off and the trick ends itself through __TrickPerformed(false).
    /// </summary>
    IEnumerator AirTrickRoutine(TrickDef currentTrick)
    {
        string trickAnimationName = SingletonMonoBehaviour<TrickController>.Instance.GetAirTrickAnimationName(currentTrick.TrickData);
        var anim = m_Player.m_MiderelAnimationManager.GetAnimationState(trickAnimationName);

        m_TricksLocked = true;
        while (anim.normalizedTime <= currentTrick.TrickData.NormalizedTimeBlock)
        {
            m_TricksLocked = anim.normalizedTime <= currentTrick.TrickData.NormalizedTimeBlock;

            anim.weight = m_AirTrickBlending.Evaluate(anim.normalizedTime) * m_AirTrickWeight;
            currentTrick.TrickRating = anim.normalizedTime;

            yield return null;
        }
        m_TricksLocked = false;
        while (anim.normalizedTime < 1)
        {
            anim.weight = m_AirTrickBlending.Evaluate(anim.normalizedTime) * m_AirTrickWeight;
            currentTrick.TrickRating = anim.normalizedTime;

            yield return null;
        }
        anim.weight = 0;
        anim.enabled = false;
        currentTrick.__TrickPerformed(false);
    }

    /// <summary>
    /// Returns false when no bone-parent map exists yet or the name is not a key; callers use that
    /// to keep particles off.
    /// </summary>
    bool ObjectAttach(Transform variableData, string boneName)
    {
        if (m_BoneParents != null && m_BoneParents.ContainsKey(boneName))
        {
            var bone = m_BoneParents[boneName];
            Generic.ObjectAttach(variableData, bone);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Without a forced group the player's AnimationPrefix goes between Miderel# and the name:
    /// prefix P and name A give Miderel#PA.
    /// </summary>
    string GetTrickAnimationName(string animName, string forceGroupName)
    {
        if (string.IsNullOrEmpty(forceGroupName))
        {
            return string.Format("Miderel#{0}{1}", m_Player.AnimationPrefix.ToString(), animName);
        }
        else
        {
            return string.Format("Miderel#{0}{1}", forceGroupName, animName);
        }
    }

    /// <summary>
    /// The value is negated in reverse mode. Nose manuals pass on a negative value and tail manuals
    /// on a positive one, and 0 never passes: 0.3 forwards passes for a tail manual, but in reverse
    /// it becomes -0.3 and fails.
    /// </summary>
    public static bool IsBalanceValueSafe(float balance, bool isNose, bool forwardsMode)
    {
        float b = balance * (forwardsMode ? 1 : -1);
        return ((isNose && b < 0) || (!isNose && b > 0));
    }

    /// <summary>
    /// Fetches the states only while the front centre state is still null, so a failed lookup is
    /// retried on the next call.
    /// </summary>
    void CacheAnimations()
    {
        if (m_MuteFrontWeight == null)
        {
            if (m_Player != null && m_Player.m_MiderelAnimationManager != null)
            {
                m_MuteFrontWeight = m_Player.m_MiderelAnimationManager.GetAnimationState(m_Player.AnimationName(PlayerAnimations.NoseCenter));
                m_MuteBackWeight = m_Player.m_MiderelAnimationManager.GetAnimationState(m_Player.AnimationName(PlayerAnimations.TailCenter));
                m_FrontWeight = m_Player.m_MiderelAnimationManager.GetAnimationState(m_Player.AnimationName(PlayerAnimations.NoseBalance));
                m_BackWeight = m_Player.m_MiderelAnimationManager.GetAnimationState(m_Player.AnimationName(PlayerAnimations.TailBalance));
            }
        }
    }

    /// <summary>
    /// If the anchor bone is missing, particles are turned off instead of being shown in the wrong
    /// place.
    /// </summary>
    void SetGrindParticlesActive(TrickDef def)
    {
        if (ObjectAttach(m_GrindParticlesRoot, def.TrickData.GrindParticleAnchor))
        {
            m_BasicGrindParticles.SetActive(true);
            GrindEffectsEnabled(true);
        }
        else
        {
            DisableGrindParticles();
        }
    }

    /// <summary>
    /// Gives 0 for non-grind tricks and when the BALANCE state is missing, so particles attach at
    /// once in those cases.
    /// </summary>
    float GetBalanceRoutineEffectDelay(TrickDef def)
    {
        if (def.TrickData.Type != global::TrickData.TrickType.Grind)
        {
            return 0;
        }

        string currenTrickAnimationName = GetTrickAnimationName(def.TrickData.AnimName, def.TrickData.AnimationGroup.ToString()) + " BALANCE";
        var balance = m_Player.m_MiderelAnimationManager.GetAnimationState(currenTrickAnimationName);

        if (balance == null)
        {
            return 0;
        }
        return balance.length;
    }

    #region utils / accessors
    /// <summary>
    /// The Unity bool check skips null or destroyed cards, and slots are read in Up, Down, Left,
    /// Right order, so the array is between zero and four long.
    /// </summary>
    TrickDef[] GetValidTricksFromGroup(TrickGroup group, TrickLoadout normals)
    {
        List<TrickDef> result = new List<TrickDef>();

        if (normals.Up)
        {
            result.Add(GetTrick(group, normals.Up, InputController.State.Up));
        }
        if (normals.Down)
        {
            result.Add(GetTrick(group, normals.Down, InputController.State.Down));
        }
        if (normals.Left)
        {
            result.Add(GetTrick(group, normals.Left, InputController.State.Left));
        }
        if (normals.Right)
        {
            result.Add(GetTrick(group, normals.Right, InputController.State.Right));
        }

        return result.ToArray();
    }

    /// <summary>
    /// Only grind and air tricks receive the group's tier particles; other types keep null.
    /// </summary>
    TrickDef GetTrick(TrickGroup group, TrickCardDefinition cardDef, InputController.State trigger)
    {
        TrickDef td = new TrickDef(cardDef, trigger);
        td.StyleIndex = group.Style;
        if (cardDef.TrickData.Type == global::TrickData.TrickType.Grind)
        {
            td.TierParticles = group.GrindTierParticles;
        }
        else if (cardDef.TrickData.Type == global::TrickData.TrickType.Air)
        {
            td.TierParticles = group.AirTierParticles;
        }
        return td;
    }

    #endregion
}
