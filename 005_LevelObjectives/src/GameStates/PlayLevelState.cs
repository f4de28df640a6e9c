/*
 * Drives one play-through of a competition level as a state on the game state stack. CreateState
 * stores the arguments and seeds the run timer. Gaining focus with coveringStateWasDerived set
 * does the full run setup across the game's singletons and subscribes to player, intro and
 * objective events; losing focus with that flag saves everything and tears it down again. Each
 * UpdateState ticks an end-game cooldown and the run timer, then either ends the run through a
 * run-successful state or opens the pause state. Objective events fill per-session lists, which go
 * into the level results together with score and kudos.
 */
namespace GameStates
{
    using CodeStage.AntiCheat.ObscuredTypes;
    using Competitions;
    using FFStates;
    using BrivaRo.DesignPatterns.ServiceLocators;
    using LevelObjectives;
    using MessageScreens;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayLevelState : GameStateBase, HUDEndlessPage.IDelegate
    {
        /// <summary>
        /// Receives the overtime in whole seconds, truncated from CurrentOvertime, when TimeExpired
        /// runs.
        /// </summary>
        public delegate void TimerExpired(int overtimeSeconds);

        /// <summary>
        /// Inputs for a run, captured from the competition at construction: its state at that
        /// moment, the previous high score, and the level's time limit as the starting run time.
        /// </summary>
        public class Args
        {
            public Args(CompetitionInstance competition, long previousHighScore)
            {
                Competition = competition;
                InitialCompetitionState = competition.State;
                PreviousHighScore = previousHighScore;
                RunTime = Competition.TrackLevel.LevelTimeSeconds;
            }

            public CompetitionInstance Competition { get; private set; }

            public CompetitionState InitialCompetitionState { get; private set; }

            public float RunTime { get; private set; }

            /// <summary>
            /// Level and ObjectiveSetIndex are read from the competition on every access rather
            /// than captured at construction.
            /// </summary>
            public TrackLevelData Level
            {
                get
                {
                    return Competition.TrackLevel;
                }
            }

            public int ObjectiveSetIndex
            {
                get
                {
                    return Competition.ObjectiveSetIndex;
                }
            }

            public long PreviousHighScore { get; private set; }
        }

        /// <summary>
        /// Implemented by this state's child states. If any child returns true from
        /// ShouldPauseTimer, the run timer is not decremented that frame.
        /// </summary>
        public interface IChildState
        {
            bool ShouldPauseTimer();
        }

        public event TimerExpired OnTimeExpired;

        public bool IsTimedLevel { get { return m_Args.Level.IsTimedLevel; } }

        private int m_ReActivationCounter = -1;
        /// <summary>
        /// Starts at one second, so the run cannot end during roughly its first second even if the
        /// timer is already at zero. After that UpdateCanEndGameCooldown manages it.
        /// </summary>
        private float m_CanEndGameCooldownTimer = 1.0f;
        /// <summary>
        /// Filled at run start with every objective the manager has loaded, not only completed
        /// ones, and handed to the level results.
        /// </summary>
        private List<LevelObjectiveInstance> m_ObjectivesCompleted = new List<LevelObjectiveInstance>();
        /// <summary>
        /// The session lists are only appended to, by the objective event handlers, and are never
        /// cleared in this class.
        /// </summary>
        private List<LevelObjectiveInstance> m_ObjectivesCompletedThisSession = new List<LevelObjectiveInstance>();
        private List<LevelObjectiveInstance> m_ObjectivesRevealedThisSession = new List<LevelObjectiveInstance>();
        private GameController m_Controller;
        private LevelObjectiveMgr m_levelObjMgr;
        private Args m_Args;
        /// <summary>
        /// Set on the first frame the timer reaches zero. Overtime accumulates only on later
        /// frames, and TimeExpired resets the flag.
        /// </summary>
        private bool m_isInOverTime = false;
        /// <summary>
        /// Set by the back button, by resuming the application, or by a trick bail. UpdateState
        /// consumes it once CanPauseGame allows, and it is cleared whenever this state regains
        /// focus.
        /// </summary>
        private bool m_pausePending = false;

        [SerializeField]
        private ObscuredFloat m_RunTimeRemaining;
        private List<State> m_ChildStates = new List<State>();
        private ObscuredFloat m_Overtime;

        private PlayLevelStateData Data
        {
            get
            {
                return (PlayLevelStateData)base.Data;
            }
        }

        public Args StateArguments
        {
            get { return m_Args; }
        }

        /// <summary>
        /// Returns a new list holding the objectives completed this session followed by those
        /// revealed this session. An objective that was both revealed and completed appears twice.
        /// </summary>
        public IList<LevelObjectiveInstance> GetModifiedObjectives()
        {
            var list = new List<LevelObjectiveInstance>();
            list.AddRange(m_ObjectivesCompletedThisSession);
            list.AddRange(m_ObjectivesRevealedThisSession);
            return list;
        }

        public float RunTimeRemaining
        {
            get
            {
                return m_RunTimeRemaining;
            }

            private set
            {
                m_RunTimeRemaining = value;
            }
        }

        public float CurrentOvertime
        {
            get
            {
                return m_Overtime;
            }

            private set
            {
                m_Overtime = value;
            }
        }

        /// <summary>
        /// Wires the controller, arguments and objective manager, and starts the timer at
        /// Args.RunTime with zero overtime. Code that builds the state another way has none of
        /// these set.
        /// </summary>
        public static PlayLevelState CreateState(Args args, GameController controller, StateStack stateStack, PlayLevelStateData stateData)
        {
            var state = State.CreateState<PlayLevelState>(stateStack, stateData);
            state.m_Controller = controller;
            state.m_Args = args;
            state.m_RunTimeRemaining = args.RunTime;
            state.m_Overtime = 0.0f;

            state.m_levelObjMgr = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();

            return state;
        }

        /// <summary>
        /// The trigger handler stays subscribed for the whole time the state is on the stack,
        /// independent of focus, and is removed in OnPop.
        /// </summary>
        public override void OnPush()
        {
            SingletonMonoBehaviour<PlayerController>.Instance.OnTriggerEnterCallback += OnTriggerEnterFromController;
        }

        public override void OnPop()
        {
            SingletonMonoBehaviour<PlayerController>.Instance.OnTriggerEnterCallback -= OnTriggerEnterFromController;
        }

        /// <summary>
        /// The two tag checks run independently. An EndLevel trigger only schedules the end one
        /// second later, while a gap with no landing cancels the balance and ends the combo at
        /// once.
        /// </summary>
        private void OnTriggerEnterFromController(Collider hit)
        {
            if (hit.CompareTag("EndLevel"))
            {
                SetEndLevelPending();
            }

            if (hit.CompareTag("GapNoLanding"))
            {
                SingletonMonoBehaviour<TrickController>.Instance.TryEndBalance();
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo(false);
            }
        }

        public override void OnGainFocus(bool coveringStateWasDerived)
        {
            m_pausePending = false;

            // The run setup here and the teardown in OnLostFocus are gated on the same flag, so
            // every subscription and the saving lock added here are undone there. A subscription
            // added on only one side would leave duplicate or dangling handlers.
            if (coveringStateWasDerived)
            {
                SingletonMonoBehaviour<CameraController>.Instance.mainCamera.enabled = true;
                SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += OnCharacterAction;
                SingletonMonoBehaviour<GameController>.Instance.OnLevelIntroDidEnd += OnLevelIntroDidEnd;

                // A level mismatch is only logged; setup continues with whatever level is loaded.
                if (m_Args.Level != SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel)
                {
                    Debug.LogError("trying to play level: " + m_Args.Level.name + " and loaded tracks contain: " + SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel.name);
                }

                Resources.UnloadUnusedAssets();
                SingletonMonoBehaviour<UI>.Instance.PrepareDynamicFont();

                UISingletonScreen<HUDEndlessPage>.Instance.ResetGame();

                SingletonMonoBehaviour<UI>.Instance.ResetValues();
                SingletonMonoBehaviour<PlayerController>.Instance.NewGame();
                SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.RunCount += 1;
                SingletonMonoBehaviour<CompetitionController>.Instance.SaveCompetition();
                SingletonMonoBehaviour<MessageManager>.Instance.OnNewRunStarted();
                SingletonMonoBehaviour<SwipeInterpreter>.Instance.InputController.Reset();
                PickupManager.Instance.PreparePickups();
                SingletonMonoBehaviour<QuarterPipeController>.Instance.ResetJump();
                SingletonMonoBehaviour<PlayerController>.Instance.ResetCamera();
                SingletonMonoBehaviour<PlayerController>.Instance.ResetDistance();
                SingletonMonoBehaviour<PlayerController>.Instance.ClearRespawnPoint();
                SingletonMonoBehaviour<PlayerController>.Instance.ResetVelocity();
                SingletonMonoBehaviour<ScoreController>.Instance.Reset(true, true);
                SingletonMonoBehaviour<TrickController>.Instance.Reset(false);
                SingletonMonoBehaviour<CardLoadoutController>.Instance.InitialiseTrickControllerLoadout();
                SingletonMonoBehaviour<PerkController>.Instance.SetActivePerks(SingletonMonoBehaviour<CardManager>.Instance.GetAllInventoryCardsInCategory(CardDefinition.CardCategory.Perk));
                SingletonMonoBehaviour<TrickController>.Instance.CheckForTrickCards();

                // Handlers are attached before ActivateObjectives, so any reveal or completion it
                // raises is recorded in the session lists.
                var objectiveMgr = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();
                objectiveMgr.OnObjectiveCompleted += OnObjectiveCompleted;
                objectiveMgr.OnObjectiveRevealed += OnObjectivesRevealed;
                objectiveMgr.ActivateObjectives();

                m_ObjectivesCompleted = new List<LevelObjectiveInstance>(objectiveMgr.GetLoadedObjectives());

                SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour(jf.axu(375765347), 0.0f);

                // An objective set index of -1 loads track set 0; any other index is passed
                // through unchanged.
                SingletonMonoBehaviour<GameController>.Instance.AddLoadedTracklevelTracks(m_Args.ObjectiveSetIndex == -1 ? 0 : m_Args.ObjectiveSetIndex);

                var effectZone = SingletonMonoBehaviour<EffectsManager>.Instance.FindZoneName(SingletonMonoBehaviour<GameController>.Instance.TrackController.TrackBuilder.currentNode.themeContext);
                SingletonMonoBehaviour<EffectsManager>.Instance.DoEffect(effectZone, null);

                SingletonMonoBehaviour<ContextualTutorialMgr>.Instance.EnableTriggers = SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel.EnableContextualTutorialTriggers;

                // Play music
                ValteriaMusicController.Instance.Play(LoadingScreenState.InGameMusicID, false);

                SingletonMonoBehaviour<GameController>.Instance.FireOnLevelWillStart();
                // A saving lock is held for the length of the run; OnLostFocus releases it.
                SingletonMonoBehaviour<User>.Instance.AddSavingLock();
                System.GC.Collect();
            }

            // Screen sleep is disabled on every focus gain and restored to the system setting on
            // every focus loss, whatever the flag.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public override void OnLostFocus(bool coveringStateWasDerived)
        {
            if (coveringStateWasDerived)
            {
                SingletonMonoBehaviour<User>.Instance.ReleaseSavingLock();

                var objectiveMgr = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();
                objectiveMgr.DeactivateObjectives();
                objectiveMgr.OnObjectiveCompleted -= OnObjectiveCompleted;
                objectiveMgr.OnObjectiveRevealed -= OnObjectivesRevealed;

                SingletonMonoBehaviour<CompetitionController>.Instance.SaveCompetition();
                m_Controller.stats.SaveStats();

                // cleanup coin manager (not persistent)
                PickupManager.Instance.ClearPickups();
                SingletonMonoBehaviour<PlayerController>.Instance.EndGame();
                m_Controller.stats.SaveStats();
                UISingletonScreen<HUDEndlessPage>.Instance.EndGame();
                m_Controller.TrackController.PopAllStates();
                SingletonMonoBehaviour<TutorialPanelController>.Instance.HideAllTutorials();
                SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback -= OnCharacterAction;
                SingletonMonoBehaviour<GameController>.Instance.OnLevelIntroDidEnd -= OnLevelIntroDidEnd;
                // The level-ended event fires only after the controller's track states are popped
                // and the player and HUD have ended their game.
                m_Controller.FireOnLevelDidEnd();
                SingletonMonoBehaviour<CameraController>.Instance.mainCamera.enabled = false;
            }

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        // add to timer
        public void AddToRunTimer(float amountToAdd)
        {
            // Unlike ExtendTime, this adds time without firing the time-extended event; a negative
            // amount shortens the run.
            RunTimeRemaining += amountToAdd;
        }

        // update timer
        private void OnTimerUpdate()
        {
            // Untimed levels never decrement the timer, so RunTimeRemaining keeps its start value
            // unless it is set elsewhere, for example to zero by TriggerEndEffect.
            if (!IsTimedLevel)
            {
                return;
            }

            // Refills m_ChildStates in place with this state's child states. The loop keeps
            // scanning after a match, but one pausing child is enough to freeze the timer.
            StateStack.GetChildStates(this, ref m_ChildStates);
            var shouldDecrementTimer = true;

            for (var i = 0; i < m_ChildStates.Count; ++i)
            {
                var childState = m_ChildStates[i] as IChildState;
                if (childState != null && childState.ShouldPauseTimer())
                {
                    shouldDecrementTimer = false;
                }
            }

            if (shouldDecrementTimer && !SingletonMonoBehaviour<GameController>.Instance.DebugRunTimerDisabled)
            {
                RunTimeRemaining = RunTimeRemaining - Time.deltaTime;
                // Example: with 0.01 s left and a 0.016 s frame, the timer becomes -0.006. That
                // frame only switches to overtime and fires the overtime event. Each later frame
                // adds its delta to CurrentOvertime, so the first overtime frame is not counted.
                if (RunTimeRemaining <= 0.0f)
                {
                    if (!m_isInOverTime)
                    {
                        m_isInOverTime = true;
                        SingletonMonoBehaviour<GameController>.Instance.FireOnOvertimeStarted();
                    }
                    else
                    {
                        CurrentOvertime = CurrentOvertime + Time.deltaTime;
                    }
                }
            }
        }

        public override void UpdateState(bool stateInFocus)
        {
            UpdateCanEndGameCooldown();

            // ensure errounously unpushed hud screen is pushed
            if (stateInFocus && !UIScreenBase.IsScreenInStack(UISingletonScreen<HUDEndlessPage>.Instance))
            {
                UISingletonScreen<HUDEndlessPage>.Instance.ShowMenu(SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<PlayLevelState>());
            }

            OnTimerUpdate();

            if (stateInFocus)
            {
                // Ending takes priority over pausing in the same frame. While the timer is at or
                // below zero but CanEndGame is false, the run continues and overtime keeps
                // accumulating.
                if (RunTimeRemaining <= 0.0f && CanEndGame())
                {
                    TimeExpired();
                }
                else if (m_pausePending && CanPauseGame())
                {
                    Pause();
                    m_pausePending = false;
                }
            }
        }

        //Determine if we can end the game. We must be on the ground and currently running to do this
        public bool CanEndGame()
        {
            return AreTricksFinishedCooldown() && SingletonMonoBehaviour<PlayerController>.Instance.OnGround &&
                SingletonMonoBehaviour<PlayerController>.Instance.MiderelState == PlayerController.eState.Running
                && SingletonMonoBehaviour<ScoreController>.Instance.ComboActive == false;
        }

        public bool AreTricksFinishedCooldown()
        {
            return m_CanEndGameCooldownTimer < 0.0f;
        }

        /// <summary>
        /// While a quarter pipe jump or fly-off ramp is in progress, the cooldown is held at
        /// Data.CanEndGameCooldown; afterwards it counts down each frame. With the default 0.2 s at
        /// 60 fps, it takes about 13 frames to drop below zero.
        /// </summary>
        private void UpdateCanEndGameCooldown()
        {
            if (!IsKickOfFrampInProgress())
            {
                m_CanEndGameCooldownTimer = m_CanEndGameCooldownTimer - Time.deltaTime;
            }
            else
            {
                m_CanEndGameCooldownTimer = Data.CanEndGameCooldown;
            }
        }

        private bool IsKickOfFrampInProgress()
        {
            return SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress || SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp;
        }

        private void OnCharacterAction(PlayerController.eAction action)
        {
            if (action == PlayerController.eAction.Damaged)
            {
                OnBailed();
            }
        }

        /// <summary>
        /// Saves the competition, then releases and re-adds a saving lock, so the number of locks
        /// held is unchanged.
        /// </summary>
        private void SaveCompetition()
        {
            SingletonMonoBehaviour<CompetitionController>.Instance.SaveCompetition();
            SingletonMonoBehaviour<User>.Instance.ReleaseSavingLock();
            SingletonMonoBehaviour<User>.Instance.AddSavingLock();
        }

        /// <summary>
        /// Going to the background saves and freezes time with a timeScale of 0. On resume both
        /// branches set the pause flag, so UpdateState pushes the pause state once CanPauseGame is
        /// true.
        /// </summary>
        public override void OnApplicationPaused(bool pause)
        {
            if (pause)
            {
                SaveCompetition();
                Time.timeScale = 0.0f;
            }
            else
            {
                if (CanPauseGame())
                {
                    SetPausePending();
                }
                else
                {
                    m_pausePending = true;
                }
            }
        }

        public override void OnBackButton()
        {
            if (CanPauseGame())
            {
                SetPausePending();
            }
        }

        [ContextMenu("Test Time Expired")]
        public void TimeExpired()
        {
            m_isInOverTime = false;
            if (OnTimeExpired != null)
            {
                OnTimeExpired((int)CurrentOvertime);
            }

            SingletonMonoBehaviour<GameController>.Instance.PushRunSuccessfulState(OnRunSuccessfulComplete);
        }

        /// <summary>
        /// Pops this state before pushing the results, which collect the score, the banked session
        /// kudos, the sparks truncated to int, the end reason and the three objective lists.
        /// </summary>
        public void EndState(LevelResults.eEndReason reason)
        {
            PopState();

            LevelObjectiveMgr lom = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();

            SingletonMonoBehaviour<GameController>.Instance.PushLevelResultsState(new LevelResults(m_Args, SingletonMonoBehaviour<UI>.Instance.m_Score, SingletonMonoBehaviour<KudosManager>.Instance.FetchSessionBankedKudos(), (int)SingletonMonoBehaviour<UI>.Instance.m_Sparks, reason, m_ObjectivesCompleted, m_ObjectivesRevealedThisSession, m_ObjectivesCompletedThisSession));
        }

        public void OnBailed()
        {
            // Guards against a second bail: if a bail state is already active, only an error is
            // logged and no event fires.
            var bailPanel = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<BailState>();
            if (bailPanel != null)
            {
                MoonBugHelper.LogError("trying to bail when bail panel already opened. Find out why!", null, false);
                return;
            }

            SingletonMonoBehaviour<GameController>.Instance.PushBailedState(OnBail);
            SingletonMonoBehaviour<GameController>.Instance.FireOnPlayerDidBail();
        }

        /// <summary>
        /// The player, hidden through the intro, starts the run once the intro has ended.
        /// </summary>
        private void OnLevelIntroDidEnd()
        {
            SingletonMonoBehaviour<PlayerController>.Instance.StartRunning(true);
        }

        /// <summary>
        /// Called by name through Invoke from OnBail, so renaming it breaks the delayed respawn
        /// without a compile error.
        /// </summary>
        public void Respawn()
        {
            SingletonMonoBehaviour<UI>.Instance.HideMiscPanels();
            SingletonMonoBehaviour<PlayerController>.Instance.Death();
            SingletonMonoBehaviour<PlayerController>.Instance.Respawn();
            SingletonMonoBehaviour<PlayerController>.Instance.ResetVelocity();
            SingletonMonoBehaviour<PlayerController>.Instance.StartRunning(true);
            SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour(jf.axu(375765347), 0.0f);
            SingletonMonoBehaviour<GameController>.Instance.FireOnPlayerDidRespawn();
        }

        public void SetPausePending()
        {
            m_pausePending = true;
        }

        private void Pause()
        {
            SingletonMonoBehaviour<GameController>.Instance.PushPauseState();
        }

        /// <summary>
        /// Pausing is refused while the run-successful state is on top of the stack, or while the
        /// player is stopped or damaged; every other player state allows it.
        /// </summary>
        public bool CanPauseGame()
        {
            if (StateStack.Peek() is RunSuccessfulState)
            {
                return false;
            }

            switch (SingletonMonoBehaviour<PlayerController>.Instance.MiderelState)
            {
                case PlayerController.eState.Stopped:
                case PlayerController.eState.Damaged:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Adds time and fires the time-extended event. Time added after expiry can lift the timer
        /// back above zero, but the overtime flag and the overtime already accumulated stay as they
        /// are.
        /// </summary>
        public void ExtendTime(float timeToAdd)
        {
            RunTimeRemaining = RunTimeRemaining + timeToAdd;
            SingletonMonoBehaviour<GameController>.Instance.FireOnLevelTimeExtended();
        }

        public void SetEndLevelPending()
        {
            // TriggerEndEffect is called by name one second later; each call here schedules
            // another such call.
            Invoke("TriggerEndEffect", 1.0f);
        }

        public void TriggerEndEffect()
        {
            // Zeroing the timer makes UpdateState end the run once CanEndGame holds, on timed and
            // untimed levels alike.
            RunTimeRemaining = 0.0f;

            if (SingletonMonoBehaviour<GameController>.Instance.ObjectivesCompleteEffect)
            {
                SingletonMonoBehaviour<GameController>.Instance.ObjectivesCompleteEffect.SetActive(true);
            }
        }

        private void OnObjectivesRevealed(LevelObjectiveInstance revealedObjective)
        {
            m_ObjectivesRevealedThisSession.Add(revealedObjective);
        }

        private void OnObjectiveCompleted(LevelObjectiveInstance completedObjective, bool isNew)
        {
            m_ObjectivesCompletedThisSession.Add(completedObjective);

            // The level ends when it is set to end on completion and every loaded objective is
            // complete. Example: with 3 objectives loaded, the third completion gives 3 >= 3 and
            // schedules the end.
            if (m_Args.Level.EndLevelOnObjectivesComplete)
            {
                int completeObjectives = m_levelObjMgr.GetCompletedObjectiveCount();
                int allObjectives = m_levelObjMgr.GetLoadedObjectiveCount();

                if (completeObjectives >= allObjectives)
                {
                    SetEndLevelPending();
                }
            }
        }
        /// <summary>
        /// Runs when the run-successful state pops. Every run ending through TimeExpired is
        /// reported as TimerExpired, whatever triggered it.
        /// </summary>
        private void OnRunSuccessfulComplete()
        {
            EndState(LevelResults.eEndReason.TimerExpired);
        }

        /// <summary>
        /// Respawn is invoked by name after 0.1 s. A trick bail also requests a pause, which
        /// UpdateState applies once CanPauseGame allows.
        /// </summary>
        private void OnBail(bool bailTricks)
        {
            this.Invoke("Respawn", 0.1f);

            if (bailTricks)
            {
                m_pausePending = true;
            }
        }
    }
}
