// ServerSyncState.cs
//
// Obtains content from the FN cache and updates the running asset cache
//

namespace GameStates
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Competitions;
	using GameLeaderboards;
	using FFStates;

	/// <summary>
	/// Loading-screen state that syncs server content, reloads assets and the current competition's
	/// track level, then fades out and pops itself.
	/// </summary>
	public class ServerSyncState : GameStateBase
	{
		public ServerSyncStateData Data { get { return (ServerSyncStateData)base.Data; } }

		System.Action m_ExitCallback;

		/// <summary>
		/// The exit callback stored here runs at the very end of LoadJob, after the state has
		/// popped itself off the stack.
		/// </summary>
		public static ServerSyncState CreateState(StateStack stackRef, ServerSyncStateData stackDataRef, System.Action exitCallbackRef)
		{
			ServerSyncState newState = State.CreateState<ServerSyncState>(stackRef, stackDataRef);
			newState.m_ExitCallback = exitCallbackRef;

			return newState;
		}//CreateState

		public override void OnPush()
		{
			UISingletonScreen<LoadingScreen>.Instance.ShowMenu();
			UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();

			// The coroutine drives the whole state; OnLoadProgress forwards each scaled progress
			// value to the loading bar.
			StartCoroutine(LoadJob(OnLoadProgress));
		}//OnPush

		private static void OnLoadProgress(float progressRef)
		{
			UISingletonScreen<LoadingScreen>.Instance.SetLoadingProgress(progressRef);
		}//OnLoadProgress

		/// <summary>
		/// Progress is split into bands: the server sync reports 0 to 0.5 and level loading reports
		/// 0.5 to 0.95.
		/// </summary>
		public IEnumerator LoadJob(System.Action<float> OnProgress)
		{
			bool serverSyncResult = false;
			bool mapLoadedResult = false;
			bool waitingToContinue = false;
			bool fading = true;

			SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(false, Color.black, () =>
			{
				fading = false;
			});

			// Polls each frame until the fade's completion callback clears the flag.
			while (fading)
			{
				yield return new WaitForSeconds(0.0f);
			}//while

			// Despite its name, this holds the time the fade finished, which is used later to size
			// the final wait.
			float minimumElapsedTime = Time.realtimeSinceStartup;

			ServerSyncJob.eResult? result = null;

			// Repeats the sync until it yields a result that is not Failed; a null result also
			// causes another attempt.
			do
			{
				ServerSyncJob.eResult? jobResult = null;

				UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();
				SingletonMonoBehaviour<GameController>.Instance.IsServerSyncPending = false;
				IEnumerator loadJob = ServerSyncJob.Job(
					(progress) =>
					{
						// Halves job progress, e.g. 0.6 from the job shows as 0.3.
						var adjustedProgress = progress * 0.5f;
						OnProgress(adjustedProgress);
					},
					(resultRef) =>
					{
						jobResult = resultRef;

						if (ServerSyncJob.eResult.Failed == resultRef)
						{
							SingletonMonoBehaviour<AlertController>.Instance.Show(ServerSyncJob.eResultToLocalisationKey[resultRef], string.Empty, "try_again",
								() =>
								{
									// Closing the alert clears the result, which releases the wait
									// loop below and lets the outer loop retry.
									jobResult = null;
									return AlertController.Alert.CLOSE;
								});
						}//if
					}, SingletonMonoBehaviour<GameController>.Instance.DebugAllowOffline);

				// Steps the nested enumerator by hand so its yielded values pass through this
				// coroutine.
				while (loadJob.MoveNext())
				{
					yield return loadJob.Current;
				}//while

				// If the job ends while the failure alert is still open, jobResult is still
				// Failed, so wait here until the player closes the alert.
				while (jobResult.HasValue && ServerSyncJob.eResult.Failed == jobResult.Value)
				{
					yield return null;
				}//while

				result = jobResult;
			} while (!result.HasValue || ServerSyncJob.eResult.Failed == result.Value);//do

			switch (result.Value)
			{
				case ServerSyncJob.eResult.CompletedCacheChanged:
					{
						serverSyncResult = true;
					}
					break;
				case ServerSyncJob.eResult.CompletedNoChanges:
					{
						serverSyncResult = false;
					}
					break;
				// Any other result is only logged and loading carries on.
				default:
					{
						Debug.LogError("Unhandled ServerSyncJob.eResult " + result.Value);
					}
					break;
			}//switch

			// Assets are unloaded before reloading, and expired competitions are checked before
			// CurrentCompetition is read below for the tip and track level.
			SingletonMonoBehaviour<HybridAssetMgr>.Instance.UnloadAssets();
			SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAssets();
			SingletonMonoBehaviour<LeaderboardController>.Instance.Reload();
			SingletonMonoBehaviour<CompetitionController>.Instance.CheckForExpiredCompetition();

			string LevelLoadingTip = string.Empty;
			if (SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.GetTipMessage(out LevelLoadingTip))
			{
				UISingletonScreen<LoadingScreen>.Instance.TipText = LevelLoadingTip;
			}//if
			else
			{
				Debug.Log("LoadingScreen Tip was Not Set for this Competition");
			}//else

			mapLoadedResult = false;
			var trackLevelData = SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.TrackLevel;
			SingletonMonoBehaviour<GameController>.Instance.TrackController.StartLoadLevel(trackLevelData, (progress) =>
			{
				// Maps level progress into 0.5 to 0.95, e.g. 0.5 becomes 0.725.
				var adjustedProgress = 0.5f + (progress * 0.45f);
				OnProgress(adjustedProgress);
			},
			() =>
			{
				mapLoadedResult = true;
			});

			while (!mapLoadedResult)
			{
				yield return new WaitForSeconds(0.0f);
			}//while

			// Waits for the time spent since the fade ended, capped at MinimumDisplayTime; with
			// the default of 1, 0.4 s elapsed waits 0.4 s and 3 s elapsed waits 1 s.
			float elapsedTime = Mathf.Min(Time.realtimeSinceStartup - minimumElapsedTime, Data.MinimumDisplayTime);
			yield return new WaitForSeconds(elapsedTime);

			waitingToContinue = true;
			// Only a competition with no runs yet shows a continue button and waits for the player
			// to press it.
			if (SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.RunCount == 0)
			{
				UISingletonScreen<LoadingScreen>.Instance.ShowContinueButton(() =>
				{
					waitingToContinue = false;
				});
			}//if
			else
			{
				waitingToContinue = false;
			}//else

			while (waitingToContinue)
			{
				yield return null;
			}//while

			fading = true;

			// The screen fades before the pop, and OnPop hides the loading screen.
			SingletonMonoBehaviour<UI>.Instance.m_MainFade.FadeScreen(true, Color.black, () =>
			{
				fading = false;
			});

			while (fading)
			{
				yield return new WaitForSeconds(0.0f);
			}//while

			PopState();

			// Runs only after PopState, so the callback sees this state already gone.
			if (m_ExitCallback != null)
			{
				m_ExitCallback();
			}//if
		}//LoadJob

		/// <summary>
		/// Left empty so back presses do nothing while syncing.
		/// </summary>
		public override void OnBackButton()
		{
		}//OnBackButton

		public override void OnPop()
		{
			UISingletonScreen<LoadingScreen>.Instance.HideMenu();
		}//OnPop

		public override void OnGainFocus(bool reenter)
		{
		}//OnGainFocus

		public override void OnLostFocus(bool otherStatePushed)
		{
		}//OnLostFocus

		public override void UpdateState(bool topState)
		{
		}//UpdateState
	}//ServerSyncState
}//GameStates
