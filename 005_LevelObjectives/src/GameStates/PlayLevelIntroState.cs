/*
 * Runs the level intro as a state on the state stack. Pushing it at once starts a coroutine that
 * hides the player, closes the default transition shutters and starts the camera objective intro.
 * It then opens the shutters and waits until both the camera intro and the shutter animation have
 * called back. When both are done it pops itself and fires the game controller's intro-ended
 * event. While it is stacked it asks the parent play state to pause the run timer.
 */
namespace GameStates
{
    using System.Collections;
    using FFStates;
    using UnityEngine;

    public class PlayLevelIntroState : GameStateBase, PlayLevelState.IChildState
    {
        /// <summary>
        /// Handle of the intro coroutine. It is set by BeginEndIntro and cleared only in OnPop, so
        /// it is what IsEnding reports and what blocks a second start.
        /// </summary>
        private Coroutine m_Coroutine = null;
        private CompetitionPanel m_CompetitionPanel;

        public new PlayLevelIntroStateData Data
        {
            get
            {
                return (PlayLevelIntroStateData)base.Data;
            }
        }

        internal static PlayLevelIntroState Create(StateStack stateStack, PlayLevelIntroStateData data)
        {
            var state = State.CreateState<PlayLevelIntroState>(stateStack, data);
            return state;
        }

        public override void OnPush()
        {
            this.BeginEndIntro();
        }

        public override void OnPop()
        {
            // Stopping here keeps a coroutine that is still running from later calling EndState,
            // which would pop the state and fire the intro-ended event after the state has gone.
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }

            m_Coroutine = null;
        }

        public override void OnGainFocus(bool coveringStateWasDerived)
        {
        }

        public override void OnLostFocus(bool coveringStateWasDerived)
        {
        }

        public override void UpdateState(bool stateInFocus)
        {
        }

        public override void OnBackButton()
        {
        }

        public void BeginEndIntro()
        {
            if (m_Coroutine != null)
            {
                Debug.LogError("trying to end intro - but its already ending");
                return;
            }

            m_Coroutine = StartCoroutine(OnEndIntro());
        }

        // used by play level state to wait until intro has finished. threads not available to knit the too together.
        public bool IsEnding()
        {
            return m_Coroutine != null;
        }

        private IEnumerator OnEndIntro()
        {
            var pci = SingletonMonoBehaviour<PlayerController>.Instance;
            pci.gameObject.SetActive(false);
            var passedIntroCoverScreen = false;
            var transition = SingletonMonoBehaviour<UI>.Instance.DefaultTransition;
            transition.SetShuttersIn();

            System.Action completeAction = () =>
            {
                passedIntroCoverScreen = true;
            };

            var ccic = SingletonMonoBehaviour<CameraObjectiveIntroController>.Instance;
            ccic.Begin(completeAction);
            // Yields exactly three frames (wait goes 3, 2, 1, 0) after closing the shutters and
            // before starting to open them.
            int wait = 3;
            while (wait > 0)
            {
                --wait;
                yield return null;
            }

            var shutterOpen = false;
            System.Action onShutterOpenAction = () =>
            {
                shutterOpen = true;
            };
            transition.BeginShuttersOut(onShutterOpenAction);

            // Both flags are set by callbacks and polled once per frame. The loop exits only when
            // the shutters have opened and the camera intro has called back, in either order.
            while (!shutterOpen || passedIntroCoverScreen == false)
            {
                yield return null;
            }

            EndState();
        }

        public void EndState()
        {
            PopState();

            SingletonMonoBehaviour<GameController>.Instance.FireOnLevelIntroDidEnd();
        }

        bool PlayLevelState.IChildState.ShouldPauseTimer()
        {
            return true;
        }
    }
}
