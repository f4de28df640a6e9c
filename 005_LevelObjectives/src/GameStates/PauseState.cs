/*
 * Pause state. On push it hides tutorials, shows the pause menu with itself as delegate, and stops
 * game time, music and player control; pop reverses these. Resume pops and restores the gameplay
 * panel. Exit pops and ends the PlayLevelState on the stack with a user-exit reason.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    public class PauseState : GameStateBase, IPauseScreenDelegate
    {
        #region Public Methods

        public static PauseState CreateState(StateStack stack, PauseStateData data)
        {
            PauseState gameState = CreateState<PauseState>( stack, data );
            return gameState;
        }

        public override void OnPush()
        {
            TutorialPanelController.Instance.HideAllTutorials();
            PauseMenu.Instance.Show( this );
            // Stops scaled time; OnPop restores it to exactly 1, not to any earlier value.
            Time.timeScale = 0f;
            ValteriaMusicController.Instance.Pause();
            UI.Instance.FirePauseCallback( true );
            PlayerController.Instance.enabled = false;
        }

        public override void OnPop()
        {
            ValteriaMusicController.Instance.UnPause();
            // Swipe input is reset before player control is re-enabled.
            SwipeInterpreter.Instance.Reset();
            PlayerController.Instance.enabled = true;
            Time.timeScale = 1f;
        }


        public override void OnGainFocus(bool haveFocus)
        {
        }

        public override void OnLostFocus(bool haveFocus)
        {
        }

        public override void UpdateState(bool stateIsCurrent)
        {
        }
        #endregion

        #region Private Methods
        void IPauseScreenDelegate.ExitGame()
        {
            // Pops first, then fetches the PlayLevelState, which must be on the stack for the cast
            // and call to succeed.
            PopState();
            ((PlayLevelState)StateStack.GetFirstState(typeof( PlayLevelState ))).EndState(LevelResults.eEndReason.UserExit);
        }

        void IPauseScreenDelegate.ResumeGame()
        {
            PopState();
            UI.Instance.DisplayPanel( ScreenConstants.GAMEPLAY_PANEL, true );
            UI.Instance.FirePauseCallback( false );
        }

        #endregion
    }
}
