/*
 * Plays the end-of-run celebration between a finished run and whatever follows it. On focus it
 * completes the player's run and plays the tutorial cued animations when every loaded objective is
 * complete and the current competition is won. It waits for the player's celebration-complete
 * action, then for Data.CelebrationWaitSeconds, and then pops itself. Popping runs the completion
 * callback given at creation at most once.
 */
namespace GameStates
{
    using Competitions;
    using FFStates;
    using BrivaRo.DesignPatterns.ServiceLocators;
    using LevelObjectives;
    using System;
    using UnityEngine;

    internal sealed class RunSuccessfulState : GameStateBase
    {
        private Action m_onCompleteAction;

        private RunSuccessfulStateData Data
        {
            get
            {
                return (RunSuccessfulStateData)base.Data;
            }
        }

        public static RunSuccessfulState Create(StateStack stateStack, RunSuccessfulStateData data, Action onComplete)
        {
            var state = State.CreateState<RunSuccessfulState>(stateStack, data);
            state.m_onCompleteAction = onComplete;

            return state;
        }

        public override void OnGainFocus(bool coveringStateWasDerived)
        {
            SingletonMonoBehaviour<PlayerController>.Instance.CompleteRun();

            var objectiveMgr = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>();
            var numCompleted = objectiveMgr.GetCompletedObjectiveCount();
            var numLoaded = objectiveMgr.GetLoadedObjectiveCount();

            var compController = SingletonMonoBehaviour<CompetitionController>.Instance;
            // Both counts are read from the objective manager at focus time. Fewer completions
            // than loaded objectives, or any competition state other than Win, skips the
            // animations.
            if (numCompleted == numLoaded && compController.CurrentCompetition.State == CompetitionState.Win)
            {
                Data.TutorialCuedAnimations.Play();
            }
        }

        public override void OnLostFocus(bool coveringStateWasDerived)
        {
        }

        public override void OnPop()
        {
            SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback -= OnCharacterAction;

            // Clearing the action after invoking it keeps the callback from running again if OnPop
            // is reached a second time.
            if (m_onCompleteAction != null)
            {
                m_onCompleteAction();
                m_onCompleteAction = null;
            }
        }

        private void MoveToNextState()
        {
            PopState();
        }

        public override void OnPush()
        {
            SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += OnCharacterAction;
        }

        public override void UpdateState(bool stateInFocus)
        {
        }

        private void OnCharacterAction(PlayerController.eAction action)
        {
            if (action == PlayerController.eAction.CelebrationComplete)
            {
                // MoveToNextState is invoked by name after the wait, so it must keep that name for
                // the delayed pop to happen.
                this.Invoke("MoveToNextState", this.Data.CelebrationWaitSeconds);
            }
        }
    }
}
