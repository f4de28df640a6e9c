/*
 * Boot loading state. On push it disables the main camera, shows the loading screen and starts the
 * controller's load job. It hands the job a callback that creates the boot character and starts
 * asset bundle loading, plus a progress callback for the loading bar. When bundles finish, it
 * collects garbage and then pops if the client version check passes, or shows an update popup and
 * stays. Popping hides the loading screen, fades in from white and runs the CreateState callback,
 * which must not be null.
 */
using System;
using UnityEngine;
using FFStates;
using BrivaRo.LorraNor;

namespace GameStates
{
    public class LoadGameState : GameStateBase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
        private GameController mOwner;

        private System.Action mFadeCallback;
        /// <summary>
        /// Set just before loading starts and cleared on the first completion, so later completion
        /// calls are ignored.
        /// </summary>
        private bool mFoundBundleManifest = false;

        LoadGameStateData LoadData()
        {
            return (LoadGameStateData) Data;
        }

        GameController GetController()
        {
            return mOwner;
        }

        void SetController(GameController pController)
        {
            mOwner = pController;
        }

        public static LoadGameState CreateState(GameController controller, StateStack stack, LoadGameStateData data, System.Action callback)
        {
            LoadGameState newGameState = CreateState<LoadGameState>( stack, data );
            newGameState.SetController( controller );
            newGameState.mFadeCallback = callback;

            return newGameState;
        }

        public override void OnPush()
        {
            CameraController.Instance.mainCamera.enabled = false;
            UISingletonScreen<LoadingScreen>.Instance.ShowMenu();
            UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();

            System.Action startLoadingAssetBundles = () =>
            {
                CharacterManager.Instance.CreateBootCharacter();

                // if no assets to load and load start failed report
                mFoundBundleManifest = true;
                // A null operation is treated as finished straight away by calling the completion
                // handler with null.
                AssetBundleLoadOperation load = AssetBundleManager.Instance.LoadAssetAsync( null, null, null, nPriority: 1, pCallback: OnBundleCompleted );
                if(load == null)
                    OnBundleCompleted( null );
            };

            // The YieldTimer is built from the data asset's YieldTime.
            StartCoroutine( GetController().LoadJob( new YieldTimer(LoadData().YieldTime ), startLoadingAssetBundles, (progress) => UISingletonScreen<LoadingScreen>.Instance.SetLoadingProgress( progress ) ) );
        }

        private void OnBundleCompleted( AssetBundleLoadedArgs pArgs )
        {
            if( mFoundBundleManifest )
            {
                // Collected garbage after bundle load for memory cleanup
                GC.Collect();
                mFoundBundleManifest = false;
                // Return pop back to the OnBundleCollected and let that method decide its fate
                Invoke( "OnBundleCollected", 0f );
            }
        }

        private void OnBundleCollected()
        {
            if(UI.Instance.IsRequiredClientVersion())
            {
                PopState();
            }
            else
            {
                // The state is not popped here, so it stays current under the update popup.
                MetricsManager.LogEvent( "VersionPopup" );

                UISingletonScreen<UpdateAvailablePopup>.Instance.ShowMenu();
            }
        }

        public override void OnPop()
        {
            UISingletonScreen<LoadingScreen>.Instance.HideMenu();
            UI.Instance.m_MainFade.FadeScreen( false, Color.white, null, .25f );
            mFadeCallback();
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
    }
}
