/*
 * Drives the in-run HUD for endless levels: each frame while the screen is active it refreshes the
 * countdown, the overtime counter and the sparks total, and shows or hides the pause button. Under
 * ten seconds on a timed level the countdown beeps each time its text changes and starts a set of
 * jiggle tweens; it stops them again once the time is back at ten or more. Pooled score popups are
 * tracked by their AssetToken so a reset can hand them all back to the pool. ShowMenu(IDelegate)
 * has to be used to open the screen, because Update and the pause button call the delegate without
 * a null check.
 */
using BrivaRo.PickupManager;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDEndlessPage : UISingletonScreen<HUDEndlessPage>
{
    #region Variables

    /// <summary>
    /// Set true by AddToScoreMultiplier and set back to false by ResetGame.
    /// </summary>
    private bool m_EndOfJesus = false;
    //Timer, Sparks
    [Header("~ Timer ~")]
    [SerializeField]
    private GameObject m_TimerRoot;
    [SerializeField]
    private UILabel m_TimerLabel;
    [SerializeField]
    private UILabel m_OvertimeLabel;
    [SerializeField]
    private GameObject[] m_TimerJiggleObjects;
    /// <summary>
    /// Built by InitialiseTimerJigglers from every UITweener on m_TimerJiggleObjects. UpdateTimer
    /// reads only element 0's enabled flag as the play state of the whole set.
    /// </summary>
    private UITweener[] m_TimerJigglers;
    [SerializeField]
    private Transform[] m_JiggleResets;
    [SerializeField]
    private GameObject m_ActivateOnJiggle;
    [SerializeField]
    private FFPooledAudio.FFSoundMarker m_BeepSfx;

    [SerializeField]
    [Header("Default Containers")]
    private GameObject m_CoinContainer;
    [SerializeField]
    private GameObject m_PauseContainer;
    [SerializeField]
    private GameObject m_ScoreContainer;

    [SerializeField]
    private GameObject m_SignatureBarContainer;

    [SerializeField]
    private GameObject m_OvertimeContainer;

    [Header("Original")]
    [SerializeField]
    private UILabel m_SparksLabel;
    [SerializeField]
    private UIGrid m_leftGrid;

    [SerializeField]
    [Header("Misc")]
    private ObjectiveNotificationController m_ObjectiveNotificationController;

    [SerializeField]
    private TweenGroupController m_TweenController;
    [SerializeField]
    private GameObject m_SparkMilestoneObject;

    [SerializeField]
    private GameObject m_SignatureHudRoot;

    private AssetPool m_ScorePool;
    private bool m_OvertimeActive = false;

    private Dictionary<ePickups, AssetToken> activePickupIcons = new Dictionary<ePickups, AssetToken>();
    /// <summary>
    /// Maps each live score popup to the token that returns it to its pool. An entry exists only
    /// until ReturnScoreImpact removes it.
    /// </summary>
    private Dictionary<GameObject, AssetToken> scorePopups = new Dictionary<GameObject, AssetToken>();

    /// <summary>
    /// Sparks already saved in the "xp sparks" setting, read in ShowMenu. The on-screen total and
    /// the milestone check add this run's UI sparks to it.
    /// </summary>
    private int m_PlayerSparkCount = 0;
    private int i_SparkCount = 0;

    protected override string m_ScreenName { get { return "HUD-Endless"; } }

    public ObjectiveNotificationController ObjectiveNotificationController
    {
        get { return m_ObjectiveNotificationController; }
    }

    public interface IDelegate
    {
        bool CanPauseGame();
        void SetPausePending();
    }

    /// <summary>
    /// Kept when the screen is only covered by another screen, and dropped in HideMenu once the
    /// screen has left the stack.
    /// </summary>
    private IDelegate m_Delegate;

    [SerializeField]
    private int m_FontSize = 65;

    [SerializeField]
    private UnityEngine.Font m_HudFont;

    [SerializeField]
    private int[] m_TimerPulseSeconds = { 90, 60, 30, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0 };
    private bool m_HasPerformedStartUp = true;

    #endregion

    #region Public Functions

    /// <summary>
    /// The delegate is stored before the screen is shown, so the first Update already has a
    /// delegate to ask.
    /// </summary>
    public void ShowMenu(IDelegate del)
    {
        m_Delegate = del;

        ShowMenu();
    }

    public override void OnEnable()
    {
        Debug.Log(FancyDebug.ColoredFormat("BAILER: OnEnable", Color.blue.WithAlpha(0.2f), 14, true));
    }

    public void PreCacheFont()
    {
        SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.LetterList);
        // Puts the digits and timer punctuation into the dynamic font texture at HUD size, so the
        // first timer labels render without waiting on glyph generation.
        m_HudFont.RequestCharactersInTexture("0123456789-():", m_FontSize, FontStyle.Normal);
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        PreCacheFont();
        this.ObjectiveNotificationController.EnableNotifications();

        // Must run before the reset loop below, because it builds m_TimerJigglers. It also
        // re-activates the coin, pause and score containers.
        InitialiseTimerJigglers();


        // Untimed levels hide the timer root. UpdateTimer checks that root, so those levels get no
        // beep or jiggle.
        m_TimerRoot.SetActive(SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>().IsTimedLevel);

        m_LastCalculatedTimerSeconds = -1;

        // Rewinds and disables every jiggle tween. Element 0 is then disabled, which lets
        // UpdateTimer start the set again in this run.
        for (int i = 0; i < m_TimerJigglers.Length; i++)
        {
            m_TimerJigglers[i].ResetToBeginning();
            m_TimerJigglers[i].enabled = false;
        }

        for (int i = 0; i < m_JiggleResets.Length; i++)
        {
            m_JiggleResets[i].localRotation = Quaternion.identity;

            var s = m_JiggleResets[i].GetComponent<UISprite>();
            if (s != null) s.alpha = 1f;
        }

        User.Instance.GetSetting("xp sparks", out m_PlayerSparkCount);

        if (m_SparkMilestoneObject != null)
        {
            m_SparkMilestoneObject.SetActive(false);
        }

        // The signature bar is shown only when a signature trick is loaded.
        m_SignatureBarContainer.SetActive(SingletonMonoBehaviour<TrickController>.Instance.HasSignatureTrickLoaded());

	}

    public override void HideMenu()
    {
        base.HideMenu();

        if (!IsScreenInStack(this))
        {
            m_Delegate = null;
        }
    }

    public override void Start()
    {
        // Two OnPickupStateChanged overloads exist; the event's delegate type decides which one
        // this subscription binds.
        SingletonMonoBehaviour<PickupManager>.Instance.OnPickupStateChanged += OnPickupStateChanged;
        SingletonMonoBehaviour<GameController>.Instance.OnOvertimeStarted += StartOvertime;
        base.Start();
    }

    /// <summary>
    /// Only removals matter here: the left grid is re-laid out once a pickup's icon is gone.
    /// </summary>
    private void OnPickupStateChanged(FFActivePickup pickup, bool applied)
    {
        if (!applied)
        {
            UpdateLaneUI();
        }
    }

    public void Initialise()
    {
        PickupManager.Instance.AddPickupEventDelegate(OnPickupStateChanged);
    }

    /// <summary>
    /// Returns every pooled score popup and puts the timer jiggle back to its start pose for a
    /// fresh run.
    /// </summary>
    public void ResetGame()
    {
        m_EndOfJesus = false;

        ReturnAllTokensToPool();
        ResetJigglers();
    }

    /// <summary>
    /// Hides the overtime counter, tells ScoreController the game has ended, then hides this
    /// screen.
    /// </summary>
    public void EndGame()
    {
        m_OvertimeContainer.SetActive(false);

        SingletonMonoBehaviour<ScoreController>.Instance.OnGameEnd();

        this.HideMenu();
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Once the flag is set, Update reads CurrentOvertime from the play state every frame instead
    /// of reusing the last stored value.
    /// </summary>
    public void StartOvertime()
    {
        m_OvertimeActive = true;
        m_OvertimeContainer.SetActive(true);
        m_TweenController.PlayTweenGroupForward(14, false);
    }

    void Update()
    {
        if (IsScreenActive)
        {
            // Stays 0 when no PlayLevelState is active, so the timer then shows "00".
            float levelTime = 0;
            if (SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>() != null)
            {
                levelTime = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>().RunTimeRemaining;
            }

            if (m_OvertimeActive)
            {
                m_LastOvertimeSeconds = (int)SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>().CurrentOvertime;

                UpdateOvertime(m_LastOvertimeSeconds);
            }
            else
            {
                // Outside overtime the label keeps the last stored value, which starts at 0 and
                // shows "+ 00".
                UpdateOvertime(m_LastOvertimeSeconds);
            }

            UpdateTimer(levelTime);

            m_SparksLabel.text = (m_PlayerSparkCount + (int)UI.Instance.m_Sparks).ToString();

            UpdateScoreMultiplierLabel();

            // Compared first so SetActive is called only on frames where the delegate's answer
            // differs from the button's current state.
            if (m_Delegate.CanPauseGame() != m_PauseContainer.activeSelf)
            {
                m_PauseContainer.SetActive(m_Delegate.CanPauseGame());
            }
        }
    }

    private int m_LastOvertimeSeconds = 0;

    /// <summary>
    /// Rounds up, clamps negatives to 0 and formats through a DateTime built from the ticks. For
    /// example, 74.2 becomes 75, shown as "+ 01:15"; 42 is shown as "+ 42". Hours are not shown, so
    /// 3700 seconds appears as "01:40".
    /// </summary>
    private void UpdateOvertime(float seconds)
    {
        int intSeconds = Mathf.CeilToInt(seconds);

        TimeSpan timespan = new TimeSpan(0, 0, Mathf.Max(intSeconds, 0));
        DateTime time = new DateTime(timespan.Ticks);

        if (intSeconds >= 60)
        {
            m_OvertimeLabel.text = "+ " + time.ToString("mm:ss");
        }
        else
        {
            m_OvertimeLabel.text = "+ " + time.ToString("ss");
        }
    }

    private int m_LastCalculatedTimerSeconds = -1;
    /// <summary>
    /// Uses the same rounding and formatting as UpdateOvertime. Because of the ceiling, 9.2 seconds
    /// displays "10" and does not count as under ten; 9.0 displays "09" and starts the jiggle.
    /// </summary>
    private void UpdateTimer(float seconds)
    {
        int intSeconds = Mathf.CeilToInt(seconds);

        TimeSpan timespan = new TimeSpan(0, 0, Mathf.Max(intSeconds, 0));
        DateTime time = new DateTime(timespan.Ticks);

        // Captured before the label is rewritten, so the beep fires once per displayed second
        // rather than once per frame.
        string oldString = m_TimerLabel.text;

        if (intSeconds >= 60)
        {
            m_TimerLabel.text = time.ToString("mm:ss");
        }
        else
        {
            m_TimerLabel.text = time.ToString("ss");
        }

        if (intSeconds < 10 && m_TimerRoot.activeSelf)
        {
            if (m_BeepSfx != null && !m_TimerLabel.text.Equals(oldString))
                m_BeepSfx.Play();

            // Gated on element 0 being disabled, so the tweens restart only once per drop below
            // ten, not on every frame.
            if (m_TimerJigglers != null && m_TimerJigglers[0].enabled == false)
            {
                for (int i = 0; i < m_TimerJigglers.Length; i++)
                {
                    m_TimerJigglers[i].ResetToBeginning();
                    m_TimerJigglers[i].PlayForward();
                    m_TimerJigglers[i].enabled = true;
                }

                if (m_ActivateOnJiggle != null)
                {
                    m_ActivateOnJiggle.SetActive(true);
                }
            }
        }
        else if (intSeconds >= 10 && m_TimerJigglers != null && m_TimerJigglers[0].enabled == true)
            ResetJigglers();

        m_LastCalculatedTimerSeconds = intSeconds;
    }

    //Event functions
    internal void UpdateLaneUI()
    {
        // Makes the NGUI grid re-lay out its children on its next update.
        m_leftGrid.repositionNow = true;
    }

    private void CleanPositioningFuckfuckfuckitsallbollocks()
    {
        // Removes the SpringPosition component from every child of the left grid, which stops any
        // spring movement still acting on them.
        for (int i = 0; i < m_leftGrid.transform.childCount; i++)
        {
            var posObj = m_leftGrid.GetChild(i).GetComponent<SpringPosition>();
            if (posObj != null)
                Destroy(posObj);
        }
    }

    private void OnPickupStateChanged(ePickups pickup, bool applied)
    {
        if (applied)
        {
            switch (pickup)
            {

                case ePickups.Sparks:

                    // Fires on each multiple of 100 of the combined total. For example, 37 saved
                    // sparks plus 63 from this run gives 100, which plays the milestone tween and
                    // shows the milestone object.
                    if ((m_PlayerSparkCount + UI.Instance.m_Sparks) % 100 == 0)
                    {
                        m_TweenController.PlayTweenGroupForward("SparkMilestone", false);
                        if (m_SparkMilestoneObject != null)
                            m_SparkMilestoneObject.SetActive(true);
                    }

                    break;

                case ePickups.LetterPickup:
                case ePickups.BoostStart:
                case ePickups.CoinRing:
                case ePickups.CoinBag:
                case ePickups.TimeExtend:

                    break;

                default:
                    {
                        var pickupDef = PickupManager.Instance.GetPickup(pickup);
                        var currentPickupLevel = pickupDef.DataReference.GetCurrentUpgradeLevel();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Passes the delta straight to UI.AddScore.
    /// </summary>
    public void QueueSpotScore(int delta)
    {
        SingletonMonoBehaviour<UI>.Instance.AddScore(delta);
    }

    /// <summary>
    /// Rebuilds the jiggle tween list and re-activates the HUD containers after the tutorial.
    /// </summary>
    public void TutorialComplete()
    {
        InitialiseTimerJigglers();
    }

    internal void ReleaseScoreImpact(GameObject impact)
    {
        ReturnScoreImpact(impact);
    }

    /// <summary>
    /// Returns the token to its pool and forgets the popup. A popup that is not in the dictionary
    /// only logs an error.
    /// </summary>
    private void ReturnScoreImpact(GameObject impact)
    {
        if (scorePopups.ContainsKey(impact))
        {
            AssetToken token = scorePopups[impact];

            token.Return();

            scorePopups.Remove(impact);
        }
        else
        {
            Debug.LogError("Score popup was not in the dictionary");
        }
    }

    public void ReturnAllTokensToPool()
    {
        // The keys are copied first because ReturnScoreImpact removes entries, and removing from a
        // Dictionary during foreach throws InvalidOperationException.
        GameObject[] keys = new GameObject[scorePopups.Count];
        int index = 0;
        foreach (KeyValuePair<GameObject, AssetToken> entry in scorePopups)
        {
            keys[index++] = entry.Key;
        }

        for (index = 0; index < keys.Length; index++)
        {
            ReturnScoreImpact(keys[index]);
        }
    }

    /// <summary>
    /// Asks the delegate to set a pending pause rather than pausing here. The back button takes the
    /// same path.
    /// </summary>
    public void ButtonPause()
    {
        m_Delegate.SetPausePending();
    }

    protected override void BackButton()
    {
        ButtonPause();
    }

    private void ResetJigglers()
    {
        if (m_TimerJigglers != null)
        {
            for (int i = 0; i < m_TimerJigglers.Length; i++)
            {
                m_TimerJigglers[i].ResetToBeginning();
                m_TimerJigglers[i].enabled = false;
                // Sampling at 0 applies the start pose at once, so the objects snap back instead
                // of staying where the tween stopped.
                m_TimerJigglers[i].Sample(0, true);
            }
        }

        if (m_ActivateOnJiggle != null) m_ActivateOnJiggle.SetActive(false);
    }

    private void InitialiseTimerJigglers()
    {
        m_CoinContainer.SetActive(true);
        m_PauseContainer.SetActive(true);
        m_ScoreContainer.SetActive(true);

        List<UITweener> jiggleList = new List<UITweener>();
        for (int i = 0; i < m_TimerJiggleObjects.Length; i++)
        {
            // Takes every UITweener on each object, so one object can add several entries.
            jiggleList.AddRange(m_TimerJiggleObjects[i].GetComponents<UITweener>());
        }

        m_TimerJigglers = jiggleList.ToArray();
    }

    public void OnGameTap()
    {
        // Taps are forwarded to the input controller only while a PlayLevelState is the top game
        // state; otherwise they are ignored.
        if (SingletonMonoBehaviour<GameController>.Instance.GetTopGameState() is GameStates.PlayLevelState)
        {
            SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.SetState(InputController.State.TAP, true);
        }
    }

    public void OnGameDoubleTap()
    {
        // Same gate as OnGameTap, forwarded as a double tap.
        if (SingletonMonoBehaviour<GameController>.Instance.GetTopGameState() is GameStates.PlayLevelState)
        {
            SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.SetState(InputController.State.DOUBLE_TAP, true);
        }
    }

    private void UpdateScoreMultiplierLabel()
    {
    }

    public void UpdateScoreMultiplier(int amount)
    {
    }

    public void AddToScoreMultiplier(int amount)
    {
        SingletonMonoBehaviour<ScoreController>.Instance.IncrementSessionScoreMultiplier(amount);
        m_EndOfJesus = true;
    }

    #endregion
}
