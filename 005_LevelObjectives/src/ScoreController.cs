/*
 * Keeps the running score and the current trick combo, and animates the total score label. Tricks
 * arrive through AddTrick or AddScore, which scale each score by a repeat-trick falloff and the
 * combined multiplier, then add it to the combo score shown by the trick display. EndCombo moves a
 * finished combo into the total, fires the finalise events and starts a timed count-up. Update
 * advances that count-up each frame and writes it back into the UI's score. ScoreUpdateHack,
 * called from Update and Reset, plays the label's pop tween when a count-up finishes and rescales
 * its text tweens when the next one starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ScoreController : SingletonMonoBehaviour<ScoreController>
{
    public delegate void ScoreChanged(long previousScore, long newScore);
    public delegate void ComboChanged(TrickCardDefinition trickDefinition);
    public delegate void ComboFinalised(int finalComboLength, int finalComboScore);
    public delegate void ComboFinalisedTricks(List<TrickCardDefinition> combo);

    public event ScoreChanged WillIncrementScore;
    public event ComboChanged OnAddedToCombo;
    public event ComboFinalised WillFinaliseCombo;
    public event ComboFinalisedTricks WillFinaliseComboTricks;

    // Signature trick.
    [SerializeField, Header("Signature Trick")]
    private SignatureTrickController m_SignatureController;
    /// <summary>
    /// Reports false when no signature controller is assigned; the setter discards any value given
    /// to it.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool SignatureTrickAvailable
    {
        get { return m_SignatureController != null && m_SignatureController.SignatureTrickAvailable; }
        private set { }
    }

    // Score.
    [SerializeField, Header("~ Display ~")]
    private FancyScoreDisplay m_TrickDisplay;
    [SerializeField]
    private UILabel m_TotalScoreLabel;
    [SerializeField]
    private float m_ScoreDuration = 0.1f;
    [SerializeField]
    private TweenGroupController m_TweenGroupController;

    [SerializeField, Header("~ Audio ~")]
    private AudioPoolClip m_BailAudio;
    [SerializeField]
    private FFPooledAudio.FFSoundMarker m_EmptySignatureBarAudio;
    [SerializeField]
    private FFPooledAudio.FFSoundMarker m_SuccessfulSignatureAudio;

    /// <summary>
    /// The total is stored on the UI singleton rather than here, and Update overwrites it every
    /// frame with the count-up's current value.
    /// </summary>
    public long Score
    {
        get { return (long)SingletonMonoBehaviour<UI>.Instance.m_Score; }
        set { SingletonMonoBehaviour<UI>.Instance.m_Score = value; }
    }
    /// <summary>
    /// Combo length is read from the trick display's multiplier, so it reflects only what the
    /// display has counted.
    /// </summary>
    public int CurrentComboLength
    {
        get { return m_TrickDisplay.Multiplier; }
    }

    private string m_LastTrick = null;
    public string LastTrick { get { return m_LastTrick; } private set { m_LastTrick = value; } }

    /// <summary>
    /// Animated total: IncrementScore starts a count-up whose Duration ScaleTextTweenCurves sets,
    /// and GetCurrentValue gives the value reached so far.
    /// </summary>
    private UIUtil.TimedLongScoreUpdate m_TotalScore;
    private ObscuredFloat m_TotalComboScore;
    private ObscuredFloat m_ComboScore;
    private ObscuredFloat m_SpecialDecayTimer;
    private ObscuredFloat m_SpecialAmount;

    // Combo.
    [SerializeField, Header("~ Combo ~")]
    private AnimationCurve m_RepeatTrickFalloff;
    [SerializeField]
    private int m_RepeatTrickMax;
    [SerializeField]
    private float m_SpecialPerThousand;
    [SerializeField]
    private float m_SpecialDecayDelay;
    [SerializeField]
    private bool m_LockTopLevel;
    [SerializeField]
    private UnityEngine.ParticleSystem m_OnComboCompleteFX;

    private List<TrickCardDefinition> m_CurrentCombo;  // List of currently completed tricks, used to evaluate combos.
    private Dictionary<string, int> m_TrickCounter;            // Dictionary where the key is the trick name and int is the number of times that trick has been performed in the current combo.

    private float m_LastComboAdjustmentTime;       // Time.time when we last added a trick into the combo
    private int m_TrickComboBonusIterator;

    private bool m_MadeAdjustment = false;
    /// <summary>
    /// Combined multiplier: the owned value, loaded from the user setting on first read (1 if
    /// unset), plus the session bonus, doubled while the pickup is active. For example, owned 2,
    /// session 1 and an active pickup give (2 + 1) * 2 = 6.
    /// </summary>
    public int CurrentScoreMultiplier
    {
        get 
        {
            int sessionOwnedMultiplier;
            if((int)m_OwnedScoreMultiplier == -1)
            {
                if (SingletonMonoBehaviour<User>.Instance.GetSetting(LiveTitleSettings.ST_OWNED_SCORE_MULTIPLIER, out sessionOwnedMultiplier))
                    m_OwnedScoreMultiplier = sessionOwnedMultiplier;
                else
                    m_OwnedScoreMultiplier = 1;
            }
            int pickupMultiplier = m_ScoreMultiplierPickupActive ? 2 : 1;
            return ((int)m_OwnedScoreMultiplier + (int)m_SessionScoreMultiplier) * pickupMultiplier;
        }
    }
    /// <summary>
    /// The getter loads the owned value on first use, like CurrentScoreMultiplier, and also pushes
    /// it to the endless HUD. The setter clamps to the maximum, stores the value in the user
    /// setting and updates the HUD.
    /// </summary>
    public int CurrentScoreMultiplierRaw
    {
        get
        {
            if ((int)m_OwnedScoreMultiplier != -1)
                return m_OwnedScoreMultiplier;
            else
            {
                int sessionOwnedMultiplier;
                if (SingletonMonoBehaviour<User>.Instance.GetSetting(LiveTitleSettings.ST_OWNED_SCORE_MULTIPLIER, out sessionOwnedMultiplier))
                    m_OwnedScoreMultiplier = sessionOwnedMultiplier;
                else
                    m_OwnedScoreMultiplier = 1;

                UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier(m_OwnedScoreMultiplier);
                return m_OwnedScoreMultiplier;
            }
        }
        set
        {
            // The change check uses the unclamped value, so assigning a value above the maximum
            // while already at the maximum rewrites the setting with the same clamped number.
            if (value != (int)m_OwnedScoreMultiplier)
            {
                value = Mathf.Min(value, (int)m_MaxScoreMultiplier);
                SingletonMonoBehaviour<User>.Instance.SetSetting(LiveTitleSettings.ST_OWNED_SCORE_MULTIPLIER, value);
                m_OwnedScoreMultiplier = value;
                UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier(m_OwnedScoreMultiplier);
            }
        }
    }
    /// <summary>
    /// -1 means not yet loaded: both multiplier getters replace it from the user setting on their
    /// next read, and a full Reset puts it back to -1.
    /// </summary>
    private ObscuredInt m_OwnedScoreMultiplier = -1;
    private ObscuredInt m_SessionScoreMultiplier; //sessionscore, ingame only.
    public bool SessionScoreBoostActive { get{ return m_SessionScoreMultiplier > 0; } }
    public int MaxScoreMultiplier { get {return m_MaxScoreMultiplier; } }
    private ObscuredBool m_ScoreMultiplierPickupActive;
    [SerializeField, HeaderAttribute("~ Multipliers ~")]
    private ObscuredInt m_MaxScoreMultiplier;
    
    public bool ComboActive { get { return m_ComboActive; } }
    private bool m_ComboActive;
    private void SetComboActive(bool active)
    {
        if (m_ComboActive != active)
        {
            m_ComboActive = active;
        }
    }

    public bool TrickDisplayActive;

    [SerializeField]
    private int m_AddedScoreRangeMax = 10000;
    /// <summary>
    /// Pop tween played on the total score label when a count-up finishes; SetupTweenCurves may
    /// replace it with the group 0 scale tween.
    /// </summary>
    private TweenScale m_FoxScaleTweenComplete = null;
    private TweenScale[] m_TextScaleTweens;
    private TweenPosition[] m_TextTweens;
    private TweenRotation[] m_TextRotationTweens;
    /// <summary>
    /// Snapshots of the tweens' original curves, index-aligned with the filtered tween arrays, so
    /// every rescale starts from the unscaled values.
    /// </summary>
    private List<AnimationCurve> m_InitialTextCurves;
    private List<AnimationCurve> m_InitialInitialTextScaleCurves;
    private List<AnimationCurve> m_InitialInitialTextRotationCurves;
    /// <summary>
    /// Total recorded when the last count-up finished; the next count-up rescales the tweens once
    /// its current value passes this.
    /// </summary>
    private long m_ScoreUpdateHack_LastScore = 0;
    /// <summary>
    /// Set once the completion pop has played so it plays only once per count-up; cleared again
    /// while a count-up runs.
    /// </summary>
    private bool m_NextScoreTweenHack;
    /// <summary>
    /// Set once the text tweens have been rescaled for the running count-up.
    /// </summary>
    private bool m_NextScoreTweenHackHasAdded = false;

    public Action<string, float, int, TrickCardDefinition> OnTrickAdded { get; set; }

    /// <summary>
    /// These are created in Awake so they exist before any Start runs, including this object's
    /// tween setup.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_TotalScore = new UIUtil.TimedLongScoreUpdate(m_ScoreDuration, 0);
        m_TrickCounter = new Dictionary<string, int>();
        m_CurrentCombo = new List<TrickCardDefinition>();
    }

    void Start()
    {
        SetupTweenCurves();
    }

    /// <summary>
    /// ScoreUpdateHack runs before Score is overwritten, so it reads the value written on the
    /// previous frame.
    /// </summary>
    void Update()
    {
        m_TotalScore.Update();
        ScoreUpdateHack();
		Score = m_TotalScore.GetCurrentValue();
        m_TotalScoreLabel.text = UI.FormatScore(Score);
    }

    /// <summary>
    /// A full reset clears the total, the banked combo total and all multipliers. It sets the owned
    /// multiplier back to -1 so it is reloaded from the user setting. With addToPrevious, the
    /// pending combo score is dropped and the display is hidden. The signature controller restarts
    /// in every case.
    /// </summary>
    public void Reset(bool full, bool addToPrevious = true)
    {
        if (full)
        {
            Score = 0L;
            m_TotalComboScore = 0f;
            m_SessionScoreMultiplier = 0;
            m_OwnedScoreMultiplier = -1;
            m_ScoreMultiplierPickupActive = false;
            m_TotalScore.Reset();
        }

		ScoreUpdateHack();

        if (addToPrevious)
        {
            m_ComboScore = 0f;
            m_TrickDisplay.Hide( true );
        }

        if (m_SignatureController != null)
            m_SignatureController.Restart();
    }

    /// <summary>
    /// Keeps only the label's tweens in group 15 and stores each one's starting curve at the same
    /// index. A scale tween in group 0 becomes the completion pop, replacing the first TweenScale
    /// found.
    /// </summary>
    private void SetupTweenCurves()
    {
        // Get components.
        m_FoxScaleTweenComplete = m_TotalScoreLabel.GetComponent<TweenScale>();

        m_TextTweens = m_TotalScoreLabel.GetComponents<TweenPosition>();
        List<TweenPosition> activeTweens = new List<TweenPosition>();
        m_InitialTextCurves = new List<AnimationCurve>();
        for( int i = 0; i < m_TextTweens.Length; i++ )
        {
            if (m_TextTweens[i].tweenGroup == 15)
            {
                activeTweens.Add(m_TextTweens[i]);
                m_InitialTextCurves.Add(m_TextTweens[i].animationCurve);
            }
        }
        m_TextTweens = activeTweens.ToArray();

        m_TextScaleTweens = m_TotalScoreLabel.GetComponents<TweenScale>();
        List<TweenScale> activeScaleTweens = new List<TweenScale>();
        m_InitialInitialTextScaleCurves = new List<AnimationCurve>();
        for ( int i = 0; i < m_TextScaleTweens.Length; i++ )
        {
            if ( m_TextScaleTweens[i].tweenGroup == 15 )
            {
                activeScaleTweens.Add( m_TextScaleTweens[i] );
                m_InitialInitialTextScaleCurves.Add( m_TextScaleTweens[i].animationCurve );
            }
            else if ( m_TextScaleTweens[i].tweenGroup == 0 )
            {
                m_FoxScaleTweenComplete = m_TextScaleTweens[i];
            }
        }
        m_TextScaleTweens = activeScaleTweens.ToArray();

        m_TextRotationTweens = m_TotalScoreLabel.GetComponents<TweenRotation>();
        List<TweenRotation> activeRotateTweens = new List<TweenRotation>();
        m_InitialInitialTextRotationCurves = new List<AnimationCurve>();
        for ( int i = 0; i < m_TextRotationTweens.Length; i++ )
        {
            if ( m_TextRotationTweens[i].tweenGroup == 15 )
            {
                activeRotateTweens.Add( m_TextRotationTweens[i] );
                m_InitialInitialTextRotationCurves.Add( m_TextRotationTweens[i].animationCurve );
            }
        }
        m_TextRotationTweens = activeRotateTweens.ToArray();
    }

    /// <summary>
    /// Shrinks the count-up time and the text tween amplitudes in proportion to the added score.
    /// With the default range of 10000 and a duration of 0.1, a score of 2500 gives 0.25, so the
    /// count-up lasts 0.025s and each key value is a quarter of its original. Scores of 10000 or
    /// more use the full values. Keys are rebuilt from the saved originals, so repeated calls do
    /// not compound, and every tween is enabled.
    /// </summary>
    private void ScaleTextTweenCurves( float scale )
    {
        float clampedScale = Mathf.Clamp01( (float)scale / m_AddedScoreRangeMax );

        m_TotalScore.Duration = clampedScale * m_ScoreDuration;

        for ( int i = 0; i < m_TextTweens.Length; i++ )
        {
            m_TextTweens[i].enabled = true;
            Keyframe[] keysScaled = new Keyframe[m_TextTweens[i].animationCurve.keys.Length];

            for ( int j = 0; j < m_TextTweens[i].animationCurve.keys.Length; j++ )
            {
                keysScaled[j] = m_TextTweens[i].animationCurve.keys[j];
                // Relies on each curve still having the same number of keys as its snapshot.
                keysScaled[j].value = m_InitialTextCurves[i].keys[j].value * clampedScale;
            }

            m_TextTweens[i].animationCurve = new AnimationCurve( keysScaled );
            m_TextTweens[i].animationCurve.SmoothAllTangents();
        }

        for ( int i = 0; i < m_TextRotationTweens.Length; i++ )
        {
            m_TextRotationTweens[i].enabled = true;
            Keyframe[] keysScaled = new Keyframe[m_TextRotationTweens[i].animationCurve.keys.Length];

            for ( int j = 0; j < m_TextRotationTweens[i].animationCurve.keys.Length; j++ )
            {
                keysScaled[j] = m_TextRotationTweens[i].animationCurve.keys[j];
                keysScaled[j].value = m_InitialInitialTextRotationCurves[i].keys[j].value * clampedScale;
            }

            m_TextRotationTweens[i].animationCurve = new AnimationCurve( keysScaled );
            m_TextRotationTweens[i].animationCurve.SmoothAllTangents();
        }

        for ( int i = 0; i < m_TextScaleTweens.Length; i++ )
        {
            m_TextScaleTweens[i].enabled = true;
            Keyframe[] keysScaled = new Keyframe[m_TextScaleTweens[i].animationCurve.keys.Length];

            for ( int j = 0; j < m_TextScaleTweens[i].animationCurve.keys.Length; j++ )
            {
                keysScaled[j] = m_TextScaleTweens[i].animationCurve.keys[j];
                keysScaled[j].value = m_InitialInitialTextScaleCurves[i].keys[j].value * clampedScale;
            }

            m_TextScaleTweens[i].animationCurve = new AnimationCurve( keysScaled );
            m_TextScaleTweens[i].animationCurve.SmoothAllTangents();
        }
    }

    /// <summary>
    /// Stops the text tweens so they stay idle until the next rescale enables them.
    /// </summary>
    private void DisableTextTweenCurves()
    {
        for ( int i = 0; i < m_TextTweens.Length; i++ )
        {
            m_TextTweens[i].enabled = false;
        }        
        for ( int i = 0; i < m_TextRotationTweens.Length; i++ )
        {
            m_TextRotationTweens[i].enabled = false;
        }        
        for ( int i = 0; i < m_TextScaleTweens.Length; i++ )
        {
            m_TextScaleTweens[i].enabled = false;
        }
    }

    /// <summary>
    /// When a count-up has just completed, this plays the completion pop once, stops the text
    /// tweens and records the total. While a count-up runs, the first frame its value passes that
    /// recorded total rescales the tweens to the trick display's score. Clearing
    /// m_NextScoreTweenHack lets the pop play again when this count-up ends. The pop needs both the
    /// player's animation manager and a completion tween.
    /// </summary>
    private void ScoreUpdateHack()
    {
        if ( m_TotalScore.IsComplete && !m_NextScoreTweenHack )
        {
            if ( SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelAnimationManager && m_FoxScaleTweenComplete )
            {
                m_FoxScaleTweenComplete.ResetToBeginning();
                m_FoxScaleTweenComplete.PlayForward();
                DisableTextTweenCurves();

                m_NextScoreTweenHack = true;
                m_NextScoreTweenHackHasAdded = false;
                m_ScoreUpdateHack_LastScore = Score;
            }
        }

        if ( !m_TotalScore.IsComplete )
        {
            if ( !m_NextScoreTweenHackHasAdded && m_ScoreUpdateHack_LastScore < m_TotalScore.GetCurrentValue() )
            {
                ScaleTextTweenCurves( m_TrickDisplay.Score );
                m_NextScoreTweenHackHasAdded = true;
            }

            m_NextScoreTweenHack = false;
        }
    }

    #region Score
    /// <summary>
    /// The trick is counted before it is scored, so GetModifiedScore sees this performance in the
    /// count. The display either appends the trick or is shown with it, and the board effect gets
    /// the new multiplier. OnTrickAdded receives the raw, unmultiplied score. A null definition
    /// leaves the combo list unchanged.
    /// </summary>
    public void AddTrick(string trickName, float score, int style, TrickCardDefinition trickDefinition = null)
    {
        SetComboActive(true);

        AddToTrickCounter(trickName);

        if (trickDefinition != null)
        {
            AddToCombo(trickDefinition);
        }

        AddScore(score, trickName);

        if (m_TrickDisplay.Active)
        {
            m_TrickDisplay.AddTrick(trickName, style, true);
        }
        else
        {
            m_TrickDisplay.Show(0.00f, trickName, style);
        }

        SingletonMonoBehaviour<PlayerController>.Instance.m_PlayerEffectsMgr.BeginBoardMultiplier( m_TrickDisplay.Multiplier );

        LastTrick = trickName;
        m_LastComboAdjustmentTime = Time.time;

        if (OnTrickAdded != null)
        {
            OnTrickAdded(trickName, score, style, trickDefinition);
        }
    }

    /// <summary>
    /// Score added = falloff-adjusted score times CurrentScoreMultiplier, accumulated into the
    /// combo score rather than the total. For example, raw 100 with falloff 0.5 and multiplier 3
    /// adds 150.
    /// </summary>
    public void AddScore(float score, string trickName = null)
    {
        SetComboActive(true);

        float finalScore = GetModifiedScore(score, trickName) * CurrentScoreMultiplier;

        m_ComboScore += finalScore;
        if (m_TrickDisplay.Active)
        {
            m_TrickDisplay.Score = m_ComboScore;
        }
        else
        {
            m_TrickDisplay.Show(m_ComboScore, null, -1);
        }
    }

    /// <summary>
    /// Overwrites the combo score directly, skipping falloff and multipliers, and does not show a
    /// hidden display.
    /// </summary>
    public void SetScore(float score)
    {
        m_ComboScore = score;
        m_TrickDisplay.Score = m_ComboScore;
    }

    /// <summary>
    /// A trick still in progress at game end counts as a bail, so its combo is not banked. Score is
    /// then set to the last banked total, truncated to int.
    /// </summary>
    public void OnGameEnd()
    {
        if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick == null)
        {
            EndCombo(false);
        }
        else
        {
            EndCombo(true);
        }

        Score = (int)m_TotalComboScore;
    }

    /// <summary>
    /// Unlike SetScoreMultiplierPickupActive, this does not refresh the HUD.
    /// </summary>
    public void IncrementSessionScoreMultiplier( int amount )
    {
        m_SessionScoreMultiplier += amount;
    }

    public void ResetSessionScoreMultipler()
    {
        m_SessionScoreMultiplier = 0;
    }
    public void SetScoreMultiplierPickupActive( bool active )
    {
        m_ScoreMultiplierPickupActive = active;
        UISingletonScreen<HUDEndlessPage>.Instance.UpdateScoreMultiplier( CurrentScoreMultiplier );
    }
    #endregion

    #region Combo
    private void AddToCombo(TrickCardDefinition trick)
    {
        m_CurrentCombo.Add(trick);
        if (OnAddedToCombo != null)
        {
            OnAddedToCombo(trick);
        }
    }

    /// <summary>
    /// The first performance of a name is stored as 0 and each repeat adds one. So the value
    /// GetModifiedScore reads is the number of earlier performances in this combo: 0, 1 and 2 for
    /// the first three.
    /// </summary>
    private void AddToTrickCounter(string trickName)
    {
		if (m_TrickCounter.ContainsKey(trickName))
		{
			m_TrickCounter[trickName]++;
		}
		else
		{
			m_TrickCounter.Add(trickName, 0);
		}
    }

    /// <summary>
    /// Does nothing unless a combo is active, and always leaves it inactive.
    /// </summary>
    public void EndCombo(bool bailed)
    {
        if (ComboActive)
        {
            if (bailed)
            {
                SingletonMonoBehaviour<TrickController>.Instance.OnPlayerBailed();
            }
            else if (SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelAnimationManager 
                && SingletonMonoBehaviour<PlayerController>.Instance.MiderelState != PlayerController.eState.JumpAnimation
                && SingletonMonoBehaviour<PlayerController>.Instance.HoldJumpPressed == false)
            {
                // Jump animation override using the flat.
                if (m_TrickDisplay.Multiplier >= 10)
                {
                    // The flat jump plays only for non-bailed combos of 10 or more, when the
                    // player is not already in the jump animation state and jump is not held.
                    SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimation("Jump_Flat");
                    SingletonMonoBehaviour<PlayerController>.Instance.PlayAnimationQueued("Jump_Flat_Exit", true);
                }
            }

            if (m_TrickDisplay.Active)
            {
                if (m_TrickDisplay != null && m_TrickDisplay.Active)
                {
                    if (bailed)
                    {
                        if( m_BailAudio != null && m_BailAudio.m_Clip != null && SingletonMonoBehaviour<GameController>.Instance.GetTopGameState() is GameStates.PlayLevelState)
                            m_BailAudio.PlayClip();
                    }
                    else
                    {
                        // The multiplier is read before FinalizeCombo, so the event gets the
                        // length of the combo just ended.
                        int combo = m_TrickDisplay.Multiplier;
                        m_TrickDisplay.FinalizeCombo(null);
                        // Events fire in this order, and WillIncrementScore gets the total before
                        // this combo is added. The trick list passed out is the live list and is
                        // cleared right after the handlers return.
                        if (WillFinaliseCombo != null)
                        {
                            WillFinaliseCombo(combo, (int)m_TrickDisplay.Score);
                        }
                        if (WillIncrementScore != null)
                        {
                            WillIncrementScore(m_TotalScore.GetCurrentValue(), (int)m_TrickDisplay.Score);
                        }

                        if (WillFinaliseComboTricks != null)
                        {
                            WillFinaliseComboTricks(m_CurrentCombo);
                        }
                        m_CurrentCombo.Clear();

                        ScaleTextTweenCurves( m_TrickDisplay.Score );

                        // The banked total holds the sum immediately, while IncrementScore starts
                        // the animated count-up toward it.
                        m_TotalComboScore = m_TotalScore.GetCurrentValue() + m_TrickDisplay.Score;
                        m_TotalScore.IncrementScore((int)m_TrickDisplay.Score);
                    }
                }

                // The counter, combo score and board effect are reset only when the display is
                // active; a combo ended with the display hidden keeps them.
                if (m_TrickCounter != null)
                {
                    m_TrickCounter.Clear();
                }

                if ((float)m_ComboScore > 0f)
                {
                    m_ComboScore = 0f;
                }

                m_SpecialDecayTimer = m_SpecialDecayDelay;

                SingletonMonoBehaviour<PlayerController>.Instance.m_PlayerEffectsMgr.EndBoardMultiplier();
            }

            SetComboActive(false);
        }
    }

    /// <summary>
    /// Scales repeats down along the falloff curve, evaluated at count / m_RepeatTrickMax clamped
    /// to 0..1. With a max of 4, the third performance has a count of 2 and reads the curve at 0.5.
    /// An unnamed trick, a non-positive score or a max of 0 returns the raw score.
    /// </summary>
    private float GetModifiedScore(float rawScore, string trickName)
    {
        if (!string.IsNullOrEmpty(trickName) && rawScore > 0f && m_RepeatTrickMax > 0)
        {
            if (m_TrickCounter.ContainsKey(trickName) == true)
            {
                float mult = m_RepeatTrickFalloff.Evaluate(Mathf.Clamp01((float)m_TrickCounter[trickName] / (float)m_RepeatTrickMax));
                return rawScore * mult;
            }
        }
        return rawScore;
    }
    #endregion
}
