/*
 * Drives a competition's objective table through a stack of state objects. Initialise stores the
 * objective lists and leaderboard settings, then pushes a qualifying or a competing state. Update
 * forwards each frame to whichever state is on top, and CanExit asks that state whether the table
 * may close. Qualifying builds the tables and pushes a bonus-card state that unlocks bonus tiles
 * one by one and then pops back; each popped state passes its type to the state below, which uses
 * it to pick the next step. Skip purchases go through the store and complete objectives from its
 * callback.
 */
using Competitions;
using FFTutorial;
using SelnoRelClient.Store.Core;
using BrivaRo.DesignPatterns.ServiceLocators;
using BrivaRo.Store;
using GameLeaderboards;
using LevelObjectives;
using System;
using System.Collections.Generic;
using System.Linq;
using FFPooledAudio;
using UnityEngine;

public partial class UICompetitionTable : MonoBehaviour
{
    #region Static
    public static bool AllowQualifiedCompletePopup = true;
    #endregion

    #region Fields
    [SerializeField]
    float m_MaxObjectives = 6;

    [Header("Objective Tables")]
    [SerializeField]
    UIGrid m_StandardObjectivesTable;

    [SerializeField]
    UIGrid m_BonusObjectivesTable;

    [SerializeField]
    UICompetitionTableHeader m_Header;

    [Header("Leaderboard")]
    [Tooltip("Additional elements of the leaderboard will be enabled/disabled with the leaderboard if a child of this.")]
    [SerializeField]
    GameObject m_LeaderboardLayoutRoot;

    [Tooltip("Leaderboard is instantiated here")]
    [SerializeField]
    GameObject m_LeaderboardNode;

    [SerializeField]
    UILeaderboardController m_LeaderboardPrefab;

    [Header("Objectives")]
    [SerializeField]
    GameObject m_StandardObjectivesRoot;

    [SerializeField]
    GameObject m_BonusObjectivesRoot;

    [SerializeField]
    ObjectiveTileDemo m_ObjectiveTile;

    [SerializeField]
    ObjectiveTileDemo m_BonusObjectiveTile;

    [SerializeField]
    GameObject m_BlankObjectiveTile;

    [SerializeField]
    GameObject m_ObjectiveHeaderTile;

    [SerializeField]
    FFSoundMarker m_SkippedObjSfx;

    GameObject m_groupPickupContainer = null;
    bool m_showingTiles = false;

    // data
    CompetitionInstance m_Comp;
    UILeaderboardController.Args m_LeaderboardSettings;
    bool m_AllowSkipping;
    long? m_LeaderboardId;
    long? m_EventId;
    bool m_IsPrimary;
    /// <summary>
    /// Both lists are filtered again by IsBonusObjective wherever they are used, so each may hold
    /// either kind.
    /// </summary>
    IList<LevelObjectiveInstance> m_StandardObjectives;
    IList<LevelObjectiveInstance> m_BonusObjectives;

    // controller
    List<ObjectiveTileDemo> m_AffordableTiles;
    /// <summary>
    /// Only the top state gets FrameUpdate, Enter and CanLeave calls. States below it stay on the
    /// stack and are entered again when it is popped.
    /// </summary>
    Stack<State> m_StateStack;
    #endregion

    public void Initialise(UILeaderboardController.Args leaderboardSettings, long? leaderboardId, long? eventId, bool isPrimary, bool isSkippable, int numFriends, IList<LevelObjectiveInstance> standardObjectiveList, IList<LevelObjectiveInstance> bonusObjectives = null, bool showingTiles = false, GameObject groupPickupContainer = null)
    {
        // Data
        m_LeaderboardSettings = leaderboardSettings;
        m_LeaderboardId = leaderboardId;
        m_IsPrimary = isPrimary;
        m_AllowSkipping = isSkippable;
        m_EventId = eventId;
        m_StandardObjectives = standardObjectiveList;
        m_BonusObjectives = bonusObjectives;

        // Data
        m_Comp = leaderboardSettings.Competition;
        m_groupPickupContainer = groupPickupContainer;
        m_showingTiles = showingTiles;

        // Controller
        m_StateStack = new Stack<State>();

        // Any state other than Qualifying starts in CompetingState.
        if(m_Comp.State == CompetitionState.Qualifying)
        {
            PushState<QualifyingState>();
        }
        else
        {
            PushState<CompetingState>();
        }

        m_Header.gameObject.SetActive(true);
    }

    public bool CanExit()
    {
        // With no stack, or an empty one, the table may always close. Otherwise the top state
        // decides.
        return m_StateStack == null || m_StateStack.Count <= 0 || m_StateStack.Peek().CanLeave();
    }

    #region Callbacks
    public void OnSkipButtonPressed(ObjectiveTileDemo affordableTile)
    {
        if(m_StateStack != null && m_StateStack.Count > 0)
        {
            // The store runs the purchase and calls the delegate with the bought item. The state
            // is checked again at that point, so nothing is completed unless CompetingState is on
            // top by then.
            StoreManager.instance.PurchaseAtUITransform(affordableTile.transform, affordableTile.SkipStoreItem, delegate (StoreItem item)
            {
                State currentState = null;
                if(m_StateStack.Count > 0 && (currentState = m_StateStack.Peek()) is CompetingState)
                {
                    bool completedObjectives = false;

                    // find the objectives
                    if(item.Code == CompetitionInstance.INSTANT_COMPLETES_ALL_STANDARD_OBJECTIVES)
                    {
                        // Completes every non-bonus objective in the standard list; the sound
                        // plays only if there was at least one.
                        var standardObjectives = m_StandardObjectives.Where(o => !o.Definition.IsBonusObjective).ToList();
                        completedObjectives = standardObjectives.Count > 0;

                        foreach(var objective in standardObjectives)
                        {
                            objective.CompleteObjective();
                        }
                    }
                    else
                    {
                        // Any other item completes the first bonus objective in the bonus list and
                        // queues its bonus message.
                        var bonusObjectives = m_BonusObjectives.Where(o => o.Definition.IsBonusObjective).ToList();

                        completedObjectives = true;
                        bonusObjectives[0].CompleteObjective();
                        bonusObjectives[0].QueueBonusMessageUpdate();
                    }

                    if(completedObjectives)
                    {
                        if(m_SkippedObjSfx != null)
                        {
                            m_SkippedObjSfx.Play();
                        }
                    }
                }

            }, null);
        }
        else
        {
            SelsaVanHelper.LogError("We shouldn't be getting requests to skip objectives when we don't have a stack");
        }
    }
    #endregion

    #region Callbacks - State
    void Update()
    {
        if(m_StateStack != null && m_StateStack.Count > 0)
        {
            m_StateStack.Peek().FrameUpdate();
        }
    }
    #endregion

    #region Methods
    void UpdateAffordabilityLogic()
    {
        // Stays null until the first tile is registered, so the loop is skipped until then.
        if(m_AffordableTiles != null)
        {
            for(int i = 0; i < m_AffordableTiles.Count; i++)
            {
                m_AffordableTiles[i].UpdateAffordabilityDisplay();
            }
        }
    }

    void RegisterAffordableTile(ObjectiveTileDemo tile)
    {
        if(m_AffordableTiles == null)
        {
            m_AffordableTiles = new List<ObjectiveTileDemo>();
        }

        // A tile registered twice is kept once, so it is refreshed once per call.
        if(!m_AffordableTiles.Contains(tile))
        {
            m_AffordableTiles.Add(tile);
        }
    }

    void PushState<T>() where T : State, new()
    {
        // The current top is destroyed but stays on the stack under the new state, ready to be
        // entered again when the new one pops.
        if(m_StateStack.Count > 0 && m_StateStack.Peek() != null)
        {
            SelsaVanHelper.Log("Leaving state:" + m_StateStack.Peek().GetType().Name);

            m_StateStack.Peek().Destroy();
        }

        var newState = new T();

        // Context is set before Push and Enter because the states' Enter methods read m_Context.
        newState.Initialise(this);
        m_StateStack.Push(newState);

        SelsaVanHelper.Log("Entering state:" + m_StateStack.Peek().GetType().Name);

        // A pushed state is always entered with a null calling state; only PopState passes a type.
        m_StateStack.Peek().Enter(null);
    }

    void QueueFrameUpdate(float delay)
    {
        // Cancelling first leaves at most one pending call, so a repeated request moves the call
        // later instead of adding another.
        CancelInvoke(kq_FrameUpdate);
        Invoke(kq_FrameUpdate, delay);
    }

    void PopState()
    {
        Type lastState = null;

        if(m_StateStack.Peek() != null)
        {
            m_StateStack.Peek().Destroy();
            // The popped type goes to the state below: QualifyingState, entered again with
            // typeof(CompletedObjectivesState), moves on to the competing table.
            lastState = m_StateStack.Pop().GetType();
        }

        if(m_StateStack.Count > 0 && m_StateStack.Peek() != null)
        {
            m_StateStack.Peek().Enter(lastState);
        }
    }
    #endregion

    #region Definitions
    sealed class QualifyingState : TableState
    {
        bool m_Completed;
        bool m_Entered;

        /// <summary>
        /// m_Completed limits the table build to the first Enter. Each later Enter comes from a
        /// popped state and picks the next step instead.
        /// </summary>
        public override void Enter(Type callingState)
        {
            base.Enter(callingState);
            m_Entered = true;

            if(!m_Completed)
            {
                m_Completed = true;

                // Bonus objectives are taken from the standard list here; this state does not read
                // the separate bonus list.
                var bonusObjectives = m_Context.m_StandardObjectives.Where(o => o.Definition.IsBonusObjective).ToList();

                m_Context.m_BonusObjectivesRoot.SetActive(bonusObjectives.Count > 0);

                BindStandardObjectives();
                BindToTable(m_Context.m_BonusObjectivesTable, bonusObjectives, m_Context.m_BonusObjectiveTile, false);

                m_Context.UpdateAffordabilityLogic();

                // The leaderboard stays hidden while qualifying. BonusCardState is pushed last, so
                // it runs on top of the tables just built.
                m_Context.m_LeaderboardLayoutRoot.SetActive(false);
                m_Context.PushState<BonusCardState>();

            }
            else if(m_Context.m_showingTiles && m_Context.m_Comp.State == CompetitionState.Qualifying)
            {
                QualifiedForCompetition();
            }
            else if(m_Context.m_showingTiles && callingState == typeof(CompletedObjectivesState))
            {
                m_Context.m_BonusObjectives = null;

                if(SingletonMonoBehaviour<TutorialFlagMgr>.Instance.GetFlag("UpgradeDeckCompletesCompetition"))
                {
                    UISingletonScreen<QualifiedNotificationPopup>.Instance.ShowMenu();
                }

                // The competing table is pushed unless the ScoreBattleLeaderboard5 tutorial flag
                // is set, in which case this state stays on top.
                if(!SingletonMonoBehaviour<TutorialFlagMgr>.Instance.GetFlag("ScoreBattleLeaderboard5"))
                {
                    m_Context.PushState<CompetingState>();
                }
            }
        }

        void QualifiedForCompetition()
        {
            var levelObjectiveMgr = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();

            // bonusObjectives here counts completed non-bonus objectives and standardObjectives
            // counts all non-bonus ones. 4 of 4 qualifies, 3 of 4 does nothing, and with none
            // loaded 0 >= 0 also qualifies.
            var bonusObjectives = levelObjectiveMgr.GetLoadedObjectives().Count(o => o.IsComplete && !o.Definition.IsBonusObjective);
            var standardObjectives = levelObjectiveMgr.GetLoadedObjectives().Count(o => !o.Definition.IsBonusObjective);

            if(bonusObjectives >= standardObjectives)
            {
                // The state change is saved before the next state is pushed.
                m_Context.m_Comp.SetStateCompeting();
                SingletonMonoBehaviour<CompetitionController>.Instance.SaveCompetition();

                // ObjectiveState adds nothing to State, so with the FirstCompletedCompetition flag
                // set the table sits in a state whose FrameUpdate does nothing.
                if(SingletonMonoBehaviour<TutorialFlagMgr>.Instance.GetFlag("FirstCompletedCompetition"))
                {
                    m_Context.PushState<ObjectiveState>();
                }
                else
                {
                    m_Context.PushState<CompletedObjectivesState>();
                }
            }
        }

        public override bool CanLeave()
        {
            // False only until the first Enter, which the push in Initialise triggers at once.
            return m_Entered;
        }
    }

    partial class TableState : State
    {
    }

    sealed class ObjectiveState : State
    {
    }

    sealed class CompetingState : TableState
    {
        bool m_Completed;

        /// <summary>
        /// As in QualifyingState, m_Completed marks the tables as built, once per state instance.
        /// </summary>
        public override void Enter(Type callingState)
        {
            base.Enter(callingState);
            if(!m_Completed)
            {
                m_Completed = true;
                BindStandardObjectives();

                // A competing table shows the competition's leaderboard under its objectives.
                m_Context.m_LeaderboardLayoutRoot.SetActive(true);
                // The prefab copy is parented under the leaderboard node before its Initialise
                // receives the table's leaderboard settings.
                UILeaderboardController leaderboard = UnityEngine.Object.Instantiate(m_Context.m_LeaderboardPrefab);
                Generic.ObjectAttach(leaderboard.transform, m_Context.m_LeaderboardNode.transform);
                leaderboard.Initialise(m_Context.m_LeaderboardSettings);
            }
        }

        public override bool CanLeave()
        {
            // True from the first Enter onward, so the table can close while the competing table
            // is on top.
            return m_Completed;
        }
    }

    sealed class BonusCardState : State
    {
        /// <summary>
        /// Holds one reward card per loaded bonus objective. FrameUpdate uses only the count,
        /// taking one card per unlocked tile.
        /// </summary>
        Queue<TrickCardDefinition> m_BonusCards;
        List<ObjectiveTileDemo> m_BonusTiles;
        float m_WaitTime;
        bool m_WaitingNotification;
        /// <summary>
        /// The next tile to look at. m_LastTimedTileIndex holds the last unlocked tile's index plus
        /// one, so 0 means none yet.
        /// </summary>
        int m_BonusTileLookupIndex;
        int m_LastTimedTileIndex;

        public override void Enter(Type callingState)
        {
            if(m_Context == null)
            {
                Debug.LogError("There is apparently no context here");
            }

            base.Enter(callingState);
            int tilesCount = m_Context.m_BonusObjectivesTable.transform.childCount;

            var bonusObjectiveMgr = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();

            m_BonusCards = new Queue<TrickCardDefinition>();

            // Reads the objective manager's list rather than the table's own lists, so the card
            // count follows every loaded bonus objective.
            for(int i = 0; i < bonusObjectiveMgr.GetLoadedObjectives().Count; i++)
            {
                if(bonusObjectiveMgr.GetLoadedObjectives()[i].Definition.IsBonusObjective)
                {
                    m_BonusCards.Enqueue(bonusObjectiveMgr.GetLoadedObjectives()[i].Definition.RewardCard);
                }
            }

            m_BonusTiles = new List<ObjectiveTileDemo>();

            // Tiles are taken in the bonus grid's child order. Children without an
            // ObjectiveTileDemo are skipped, and each tile kept gets SetTimeout first.
            for(int i = 0; i < tilesCount; i++)
            {
                var tile = m_Context.m_BonusObjectivesTable.transform.GetChild(i).GetComponent<ObjectiveTileDemo>();
                if(tile)
                {
                    tile.SetTimeout();
                    m_BonusTiles.Add(tile);
                }
            }

            // The wait starts at zero, so the first unlock happens on the first frame.
            m_WaitTime = 0;
            m_WaitingNotification = false;
            m_BonusTileLookupIndex = 0;
            m_LastTimedTileIndex = 0;
        }

        public override void FrameUpdate()
        {
            const float WAIT_TIME = 0.3f;
            m_WaitTime -= Time.deltaTime;

            // After the last card is used, this branch waits out the 0.3-second gap, then shows
            // the banner once and stops waiting.
            if(m_WaitingNotification)
            {
                if(m_WaitTime <= 0)
                {
                    var animatedBanner = (UIAnimatedBanner)SingletonMonoBehaviour<DisplayNotifications>.Instance.CreateNotification("BonusObjective", 
                            m_Context.m_groupPickupContainer.transform, 
                            m_Context.m_groupPickupContainer.transform.parent.parent,
                            SingletonMonoBehaviour<DisplayNotifications>.Instance.m_BonusObjective);
                    
                    animatedBanner.EndState = ForceState.Exit;
                    animatedBanner.PlayAnimation(UIBanner.BannerInitState.ANIM_SHOW);
                    // The state pops itself when the banner animation ends, which enters the state
                    // below again with this type.
                    animatedBanner.AnimationFinished += OnAnimationFinished;

                    m_WaitingNotification = false;
                }

                return;
            }

            // Between unlocks the timer must run down; with no cards left, nothing happens here.
            if(m_WaitTime > 0 || m_BonusCards.Count <= 0)
            {
                return;
            }

            while(true)
            {
                // If the tiles run out before the cards, the banner is shown at once and the queue
                // is emptied, so no further unlocks are tried.
                if(m_BonusTileLookupIndex >= m_BonusTiles.Count)
                {
                    var animatedBanner = (UIAnimatedBanner)SingletonMonoBehaviour<DisplayNotifications>.Instance.CreateNotification("BonusObjective", 
                            m_Context.m_groupPickupContainer.transform,
                            m_Context.m_groupPickupContainer.transform.parent.parent,
                            SingletonMonoBehaviour<DisplayNotifications>.Instance.m_BonusObjective);
                    
                    animatedBanner.EndState = ForceState.Exit;
                    animatedBanner.PlayAnimation(UIBanner.BannerInitState.ANIM_SHOW);
                    animatedBanner.AnimationFinished += OnAnimationFinished;

                    m_WaitingNotification = false;
                    m_BonusCards.Clear();

                    break;
                }

                UIGridFiller fill = m_BonusTiles[m_BonusTileLookupIndex].GetComponent<UIGridFiller>();
                // Completion is read from the filler's controlling child, while the unlock and the
                // skip flag go to the tile in the list.
                var tile = (ObjectiveTileDemo)fill.ControllingChild;

                if(tile.Completed || tile.AlreadyCompleted)
                {
                    m_BonusTileLookupIndex++;
                    continue;
                }

                // Trace: tile 0 is unlocked, tile 1 is complete and passed over, then unlocking
                // tile 2 marks tile 0 (index 1 - 1) as Skipped.
                if(m_LastTimedTileIndex > 0)
                {
                    m_BonusTiles[m_LastTimedTileIndex - 1].Skipped = true;

                }

                m_BonusTiles[m_BonusTileLookupIndex].TimedUnlock();
                m_LastTimedTileIndex = m_BonusTileLookupIndex + 1;
                m_BonusTileLookupIndex++;
                m_WaitTime = WAIT_TIME;
                // Each unlock uses up one card. Once the queue is empty, the banner follows after
                // the wait.
                m_BonusCards.Dequeue();
                m_WaitingNotification = m_BonusCards.Count <= 0;

                break;
            }
        }

        void OnAnimationFinished()
        {
            m_Context.PopState();
        }

        public override bool CanLeave()
        {
            // False whenever tiles are being shown; otherwise it falls back to State.CanLeave.
            return !m_Context.m_showingTiles && base.CanLeave();
        }
    }

    sealed class CompletedObjectivesState : State
    {
        bool m_Completed;

        /// <summary>
        /// Once the tiles completed in this run have played and given their rewards, the state
        /// hands back to the qualifying state, which moves on to the competing table.
        /// </summary>
        public override void FrameUpdate()
        {
            // m_Completed stops a second PopState on a later frame, and it is also what CanLeave
            // reports.
            if(!m_Completed && m_Context.m_RewardsPlaying <= 0)
            {
                m_Completed = true;
                m_Context.PopState();
            }
        }

        public override bool CanLeave()
        {
            return m_Completed;
        }
    }

    /// <summary>
    /// Base for all table states. PushState calls Initialise before Enter, and calls Destroy before
    /// a state is covered or popped.
    /// </summary>
    class State
    {
        protected UICompetitionTable m_Context;
        bool m_CanLeave;

        public virtual void Enter(Type callingState)
        {
            // Entering resets the flag. m_CanLeave is private and set nowhere else, so the base
            // CanLeave returns false.
            m_CanLeave = false;
        }

        public void Initialise(UICompetitionTable context)
        {
            m_Context = context;
        }

        public virtual void FrameUpdate()
        {
        }

        public virtual void Destroy()
        {
        }

        public virtual bool CanLeave()
        {
            return m_CanLeave;
        }
    }
    #endregion
}
