/*
 * Shows a finished level's results. On push it clears the UI, fires the will-show event and
 * submits the score to the competition and endless leaderboards. It also grants sparks as cards
 * and starts the end flow. When the flow completes, it fades out, empties the state stack and runs
 * a server sync, which then pushes either a tutorial replay or the front end. Results must be
 * supplied through CreateState before the push.
 */
using System.Collections.Generic;
using UnityEngine;
using FFStates;
using Facebook.Unity;

namespace GameStates
{
    public class LevelResultState : GameStateBase, EndFlowPage.IDelegate
    {
        #region Properties
        [System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
        private LevelResults mResults;

        public LevelResults Results
        {
            get { return mResults; }
        }

        protected LevelResultStateData Data
        {
            // Hides the base Data with a typed cast, so the stored asset must be a
            // LevelResultStateData.
            get { return (LevelResultStateData)base.Data; }
        }
        #endregion

        #region Public Methods

        public static LevelResultState CreateState(StateStack stack, LevelResultStateData data, LevelResults results)
        {
            LevelResultState gameState = State.CreateState<LevelResultState>( stack, data );
            gameState.mResults = results;
            return gameState;
        }

        public override void OnPush()
        {
            // OnPop removes this handler, so each push adds exactly one subscription.
            FacebookLoginManager.Singleton.FacebookLoginComplete += HandleFacebookLoginComplete;
            UIScreenBase.ClearStack( _CloseMenu: true );
            MenuBackgroundController.Instance.ShowBackground( "BackgroundLevelResults", true );
            GameController.Instance.FireOnLevelResultStateWillShow( Results );

            SubmitLeaderboardResults();

            // The endless leaderboard is updated every time, with the score truncated to int.
            FFAchievements.FFAchievementManager.Instance.UpdateLeaderboard( SelnoRelClient.MiderelTrollRace2.LeaderboardOverride.LeaderboardType.EndlessScore, (int)Results.Score );

            List<EndFlowPage> pages = new List<EndFlowPage>();
            pages.Add( EndFlowPageMgr.Instance.GetEndFlowPage<ObjectiveResultsPage>() );

            HandleFacebookLoginComplete();

            // When sparks are positive, that many "xp sparks" cards are added, truncated to int.
            if(Results.Sparks > 0)
            {
                CardDefinition cardDef = CardManager.Instance.GetCardByName("xp sparks");
                CardManager.Instance.AddToInventory( cardDef, true, (int)Results.Sparks );
            }

            EndFlowPageMgr.Instance.PushEndFlow( pages, HandleEndFlowComplete );
            ValteriaMusicController.Instance.Play( "er_Music", false );
        }

        // End this state and run the exit transition.
        public void EndState()
        {
            // Teardown runs inside the fade callback, so the screens and states are cleared only
            // once the screen is black.
            UI.Instance.m_MainFade.FadeScreen( true, Color.black, delegate
            {
                UIScreenBase.ClearStack( true );
                GameController.Instance.PopAllStates();

                GameController.Instance.PushServerSyncState( () =>
                {
                    // When the tutorial flag is set, play and then intro are pushed to replay the
                    // level; otherwise the front end is pushed.
                    if(SingletonMonoBehaviour<FFTutorial.TutorialFlagMgr>.Instance.GetFlag( Tutorials.ReviewFailStateTutorial ))
                    {
                        UI.Instance.m_MainFade.FadeScreen( false, Color.black, null, 0f, 0f );

                        // Starts FTUE all over if we told it to.
                        GameController.Instance.PushPlayLevelState(null);
                        GameController.Instance.PushPlayLevelIntroState();
                    }
                    else
                    {
                        UI.Instance.m_MainFade.FadeScreen( false, Color.black, null, 0f );
                        GameController.Instance.PushFrontendState();
                    }
                } );

            }, 0f );
        }

        void SubmitLeaderboardResults()
        {
            // Submits only for runs begun while competing, with a logged-in player and a positive
            // score.
            if( Results.PlayLevelArgs.InitialCompetitionState == Competitions.CompetitionState.Competing )
            {
                if( FacebookLoginManager.Singleton.IsLoggedIn() && (long)Results.Score > 0 )
                {
                    GameLeaderboards.LeaderboardController.Instance.SubmitScore( Competitions.CompetitionController.Instance.CurrentCompetition, (long)Results.Score );
                }
            }
        }
        #endregion

        #region Private Methods

        public override void OnPop()
        {
            MenuBackgroundController.Instance.ShowBackground( "BackgroundMainMenu", false );
            FacebookLoginManager.Singleton.FacebookLoginComplete -= HandleFacebookLoginComplete;
        }

        public override void OnGainFocus(bool haveFocus)
        {
        }

        public override void OnLostFocus(bool haveFocus)
        {
        }

        public override void UpdateState(bool stateIsCurrent)
        {
            TicketController.UpdateTimer();
        }

        void EndFlowPage.IDelegate.Continue(EndFlowPage endFlowPage)
        {
        }

        void HandleFacebookLoginComplete()
        {
        }

        void HandleFacebookLoginComplete( SelnoRelClient.Facebook.SignIn.ConnectFacebook request )
        {
            // A null request or one carrying an error does not resubmit.
            if(request != null && request.selnorelError == null)
            {
                SubmitLeaderboardResults();
            }
        }

        void HandleEndFlowComplete(EndFlowPage page)
        {
            // The finished page is hidden before the state ends.
            page.HideMenu();
            EndState();
        }
        #endregion
    }
}
