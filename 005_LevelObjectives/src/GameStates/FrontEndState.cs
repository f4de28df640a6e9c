/*
 * Front-end menu state. On gaining focus it refreshes messages and music and shows either the
 * welcome screen or the main menu with its competition panel; on losing focus it clears the
 * screens. While current, each update checks whether a server sync is needed. Once the main menu
 * is idle on top, it pops itself and pushes a sync state that re-pushes the front end. PlayLevel
 * replaces the whole stack with play and intro states behind a shutter transition.
 */
using UnityEngine;
using FFStates;

namespace GameStates
{
    public class FrontEndState : GameStateBase
    {
        internal static FrontEndState CreateState(FFStates.StateStack stack, FrontEndStateData data)
        {
            FrontEndState gameState = CreateState<FrontEndState>(stack, data);
            return gameState;
        }

        public override void OnPush()
        {
        }

        public override void OnPop()
        {
        }

        void ForceServerSyncCheck()
        {
            // While the welcome tutorial flag is set, no sync is flagged or started.
            if(SingletonMonoBehaviour<FFTutorial.TutorialFlagMgr>.Instance.GetFlag( Tutorials.Welcome ))
            {
                // Don't push server sync while the welcome flow is playing. 
                return;
            }

            // These checks only ever set the pending flag, never clear it. Once set, it holds
            // until something else clears it.
            if(!GameController.Instance.IsServerSyncPending)
            {
                // Kick off a server sync if the competition expired
                if(Competitions.CompetitionController.Instance.HasCurrentExpired())
                {
                    GameController.Instance.IsServerSyncPending = true;
                }

                // Or kick off a server sync if we are going into maintenance mode
                if(SelnoRelClient.SelnoRelWWWSpool.CurrentMaintenanceStatus == SelnoRelClient.SelnoRelWWWSpool.eMaintenanceStatus.ForceSync)
                {
                    GameController.Instance.IsServerSyncPending = true;
                }
            }

            if(!GameController.Instance.IsServerSyncPending)
                return;

            // Each of these early returns just defers the sync, because the method runs again on
            // every update while this state is current.
            if(UIScreenBase.TopScreen != UISingletonScreen<SwipeMainMenu>.Instance)
                return;

            if(UI.Instance.IsAnyTransitionActive)
                return;

            if(UISingletonScreen<SwipeMainMenu>.Instance.GetPanelController<CompetitionPanel>().IsTransitioningOut)
                return;

            // The state pops itself before the sync is pushed. The sync's completion pushes a new
            // front-end state and fades the screen back from black.
            PopState();
            GameController.Instance.PushServerSyncState( () =>
            {
                GameController.Instance.PushFrontendState();
                UI.Instance.m_MainFade.FadeScreen( false, Color.black, null, 0);
            } );
        }

        void ResetMessageData()
        {
            // Creates one message for each type listed in MessagePriorities.
            foreach(MessageScreens.MessageManager.MessageTypeData typeData in MessageScreens.MessageManager.Instance.MessagePriorities)
            {
                MessageScreens.MessageManager.Instance.CreateMessage( typeData.typeName );
            }
        }

        public override void OnGainFocus(bool haveFocus)
        {
            if(haveFocus)
            {
                ResetMessageData();

                GameController.Instance.UpdateMusicMainMenu();

                // The "fte" flag chooses the welcome screen over the main menu.
                if(SingletonMonoBehaviour<FFTutorial.TutorialFlagMgr>.Instance.GetFlag( "fte" ))
                    UISingletonScreen<WelcomeScreen>.Instance.ShowMenu();
                else
                    UISingletonScreen<SwipeMainMenu>.Instance.ShowMenuWithPanel<CompetitionPanel>();

                MenuBackgroundController.Instance.ShowBackground( "BackgroundMainMenu", true );
            }
        }

        public override void OnLostFocus(bool haveFocus)
        {
            if(haveFocus)
            {
                UIScreenBase.ClearStack(true);
                MenuBackgroundController.Instance.ShowBackground( "BackgroundMainMenu", false );
            }
        }
        
        public override void UpdateState(bool stateIsCurrent)
        {
            // The ticket timer advances on every update, even when this state is not current.
            TicketController.UpdateTimer();
            if(stateIsCurrent)
            {
                ForceServerSyncCheck();
            }
        }

        /// <summary>
        /// Behind the shutters, empties the UI and state stack, then pushes play and, on top, the
        /// level intro; the competition's level is already loaded by the load job or the server sync.
        /// </summary>
        public void PlayLevel( PlayLevelState.Args playLevelArgs = null)
        {
            UI.Instance.DefaultTransition.BeginShuttersIn( () =>
            {
                UIScreenBase.ClearStack( _CloseMenu: false );
                GameController.Instance.PopAllStates();
                GameController.Instance.PushPlayLevelState( playLevelArgs );
                GameController.Instance.PushPlayLevelIntroState();

                UI.Instance.m_MainFade.FadeScreen( false, Color.black, null, 0f );
            } );
        }
    }
}
