/*
 * Keeps one record per competition leaderboard with the player's high score, run count, trophy
 * rank and reward progress, stores it as JSON in a user setting, and syncs it with the leaderboard
 * server. A record is made when a competition becomes current or when data is loaded. It then
 * moves through reward states: SubmitScore marks it for server collection, a once-per-second tick
 * fetches ranks for finished competitions, and the player collecting a trophy card closes it. Each
 * SaveToDisk first removes records whose competition is neither current nor in the generated past
 * list. Initialise must run first because it creates the dictionary most members read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using SelnoRelClient;
using SelnoRelClient.Leaderboards;
using SelnoRelClient.Leaderboards.Ranked;
using SelnoRelClient.Leaderboards.Standard;
using CodeStage.AntiCheat.ObscuredTypes;

namespace GameLeaderboards
{
	public partial class LeaderboardController : SingletonMonoBehaviour<LeaderboardController>
	{
		/// <summary>
		/// Raised by AwardTrophyCard after a record is marked Done and saved, passing the record
		/// that was collected.
		/// </summary>
		public delegate void TrophyCollection(ILeaderboardMeta meta);
		public event TrophyCollection OnTrophyCollection;

		/// <summary>
		/// Records keyed by competition leaderboard id; null until Initialise runs.
		/// </summary>
		private Dictionary<string, Leaderboard> mLeaderboardData;
		/// <summary>
		/// Holds the realtimeSinceStartup value of the last collection scan that sent requests, or
		/// 0 before any such scan.
		/// </summary>
		private float mNextLeaderboardCollectionScan;

		public static int kTopRankIndex = 1;
		private const long kMillisecondsInHour = 3600000;

		/// <summary>
		/// Loading runs before the competition events are subscribed, so the current competition's
		/// record is made inside LoadSaveData rather than by the begin handler. The repeating
		/// invoke starts at once and fires every second.
		/// </summary>
		public void Initialise()
		{
			mLeaderboardData = new Dictionary<string, Leaderboard>();
			LoadSaveData();

			SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.OnCompetitionDidBegin += LeaderboardController_CompetitionWillBeginAsCurrent;
			SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.OnCompetitionWillEnd += LeaderboardController_CompetitionWillEnd;

			InvokeRepeating("TickServerRequestsInvoke", 0, 1);
		}

		/// <summary>
		/// Records still waiting for a first score are closed as Done, so they are never polled.
		/// Any other record is left alone, and the collection tick will later fetch its ranks
		/// because it is no longer the current competition.
		/// </summary>
		private void LeaderboardController_CompetitionWillEnd(Competitions.CompetitionInstance pastCompetition)
		{
			if (!mLeaderboardData.ContainsKey(pastCompetition.LeaderboardId))
			{
				UnityEngine.Debug.LogError(string.Format("Recieved unexpected leaderboard closure: {0}", pastCompetition.LeaderboardId));
				return;
			}

			Leaderboard leaderboard = mLeaderboardData[pastCompetition.LeaderboardId];
			if (leaderboard.RewardState == eRewardState.ScoreSubmissionPending)
			{
				MoonBugHelper.Log(string.Format("Excluding Leaderboard {0}. The user never submitted a score.", leaderboard.LeaderboardId));
				leaderboard._RewardState = eRewardState.Done;
				SaveToDisk();
			}
			else
			{
				MoonBugHelper.Log(string.Format("Leaderboard {0} is ready for server collection.", leaderboard.LeaderboardId));
			}
		}

		/// <summary>
		/// Matches TryGenerateLeaderboardData with persist set to true, so a duplicate begin event
		/// for a known id changes nothing.
		/// </summary>
		private void LeaderboardController_CompetitionWillBeginAsCurrent(Competitions.CompetitionInstance currentCompetition)
		{
			if (!mLeaderboardData.ContainsKey(currentCompetition.LeaderboardId))
			{
				GenerateLeaderboardData(currentCompetition);
				SaveToDisk();
			}
		}

		/// <summary>
		/// Returns false without any change when the id already has a record. persist lets callers
		/// that save right afterwards avoid an extra save.
		/// </summary>
		private bool TryGenerateLeaderboardData(Competitions.CompetitionInstance competition, bool persist)
		{
			if (mLeaderboardData.ContainsKey(competition.LeaderboardId))	
			{
				return false;
			}

			GenerateLeaderboardData(competition);
			if (persist)
			{
				SaveToDisk();
			}
			return true;
		}

		/// <summary>
		/// Dictionary.Add throws if the id is already present, so callers check first.
		/// </summary>
		private void GenerateLeaderboardData(Competitions.CompetitionInstance competition)
		{
			Leaderboard newLeaderboard = new Leaderboard(competition);
			mLeaderboardData.Add(newLeaderboard.LeaderboardId, newLeaderboard);
		}

		/// <summary>
		/// Removes records whose id matches neither the current competition nor any generated past
		/// competition, and reports whether anything was removed. If there is no current
		/// competition it keeps everything, so an early save cannot wipe the data.
		/// </summary>
		private bool InitialiseLeaderboards()
		{
			if (SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition == null)
			{
				return false; // We can't move past this point without our competition
			}

			Competitions.CompetitionInstance[] pastCompetitions = SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.GeneratePastCompetitions();
			// A snapshot is needed because removing from the dictionary while enumerating Values
			// would throw InvalidOperationException.
			Leaderboard[] leaderboards = mLeaderboardData.Values.ToArray();

			bool hasPurged = false;
			for (int i = 0; i < leaderboards.Length; ++i)
			{
				Leaderboard leaderboard = leaderboards[i];
				if (SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition.LeaderboardId == leaderboard.LeaderboardId)
				{
					continue;
				}

				bool isLeaderboardStilPast = pastCompetitions.Any(searchInstance => searchInstance.LeaderboardId == leaderboard.LeaderboardId);
				if (isLeaderboardStilPast)
				{
					continue;
				}

				MoonBugHelper.Log(string.Format("Leaderboard has shifted out of the date range of another. ({0}, {1})", leaderboard.LeaderboardId, leaderboards[i].RewardState));
				mLeaderboardData.Remove(leaderboard.LeaderboardId);
				hasPurged = true;
			}

			return hasPurged;
		}

		/// <summary>
		/// Called every second by InvokeRepeating. It scans at once when no scan has sent requests
		/// yet, and afterwards only once more than 10 seconds have passed since the last scan that
		/// sent something. A scan that finds nothing pending does not update the timestamp, so the
		/// check runs again on the next tick.
		/// </summary>
		void TickServerRequestsInvoke()
		{
			if (SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PlayLevelState>() == true)
			{
				return; // Don't check for server collections while we're mid run
			}

			if (mNextLeaderboardCollectionScan == 0 || Time.realtimeSinceStartup - mNextLeaderboardCollectionScan > 10)
			{
				if (RequestLeaderboardCollection() == true)
				{
					mNextLeaderboardCollectionScan = Time.realtimeSinceStartup;
				}
			}
		}

		[ContextMenu("Request Leaderboard Collection")]
		public bool RequestLeaderboardCollection()
		{
			List<SelnoRelClient.SelnoRelRequest> requests = new List<SelnoRelClient.SelnoRelRequest>();
			foreach (Leaderboard leaderboard in mLeaderboardData.Values)
			{
				if (leaderboard.RewardState != eRewardState.ServerCollectionPending)
				{
					continue;
				}
				if (SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition == null || SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition.LeaderboardId == leaderboard.LeaderboardId)
				{
					continue;
				}

				// The foreach variable is scoped to each iteration, so every callback gets its own
				// record.
				requests.Add(new SelnoRelClient.Valteria.Leaderboard.GetLeaderboard() {
					CompetitionIdentifier = leaderboard.LeaderboardId,
					selnorelRequestCompleteCallback = (SelnoRelRequest request) =>
					{
						SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse leaderboardResponse = (SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse)request.selnorelResponse;
						ProcessLeaderboardResponse(leaderboard, leaderboardResponse);
					}
				});
			}

			if (requests.Count > 0)
			{
				SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(requests.ToArray(), new SelnoRelClient.BasicSelnoRelter.Options { errorMode = BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect });
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// For each generated past competition, makes a saved record if one is missing, then forces
		/// any record without a trophy rank into the collectable state with the given rank and
		/// score.
		/// </summary>
		public void DebugSetPreviousCompetitionsToCollect(int rank, long fakeScore)
		{
			foreach (Competitions.CompetitionInstance instance in SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.GeneratePastCompetitions())
			{
				SingletonMonoBehaviour<LeaderboardController>.Instance.TryGenerateLeaderboardData(instance, true);
				ILeaderboardMeta leaderboardMeta = GetLeaderboardMeta(instance.LeaderboardId);
				if (leaderboardMeta.HasReceivedTrophyRank == false)
				{
					DebugSetLeaderboardRankToCollect(instance.LeaderboardId, rank, fakeScore);
				}
			}
		}
		/// <summary>
		/// SetCurrentLeaderboardRank saves only if the rank changed. The save below then stores the
		/// new score and state either way.
		/// </summary>
		public void DebugSetLeaderboardRankToCollect(string leaderboardId, int rank, long score)
		{
			Leaderboard leaderboard = GetLeaderboardInternal(leaderboardId);
			if (leaderboard != null)
			{
				SetCurrentLeaderboardRank(leaderboardId, rank);
				leaderboard._HighScore = score;
				leaderboard._RewardState = eRewardState.UserCollectionPending;
				SaveToDisk();
				MoonBugHelper.Log(string.Format("Debug leaderboard {0} success.", leaderboard.LeaderboardId));
			}
		}

		/// <summary>
		/// Turns the server's rank list into a local trophy rank from the stored high score, then
		/// marks the record ready for the player to collect.
		/// </summary>
		private void ProcessLeaderboardResponse(Leaderboard leaderboard, SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response)
		{
			RegisterLatestLeaderboardRank(leaderboard.LeaderboardId, response.Ranks);
			leaderboard._RewardState = eRewardState.UserCollectionPending;
			SaveToDisk();
			MoonBugHelper.Log(string.Format("Leaderboard {0} ready for player collection", leaderboard.LeaderboardId));
		}

		/// <summary>
		/// An unknown id returns false with highScore 0, so callers can tell "no record" apart from
		/// a real score of 0.
		/// </summary>
		public bool GetLeaderboardHighScore(string leaderboardId, out long highScore)
		{
			Leaderboard leaderboard;
			if (mLeaderboardData.TryGetValue(leaderboardId, out leaderboard) == false)
			{
				highScore = 0;
				return false;
			}

			highScore = leaderboard.HighScore;
			return true;
		}

		public bool HasPendingRewardsForUser()
		{
			foreach (Leaderboard leaderboard in mLeaderboardData.Values)
			{
				if (leaderboard.RewardState == eRewardState.UserCollectionPending)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Root object for JsonUtility, which cannot serialize a bare array or dictionary, so the
		/// records are wrapped in this field.
		/// </summary>
		[Serializable]
		private sealed class SaveData
		{
			public LeaderboardSaveData[] Leaderboards;
		}

		/// <summary>
		/// Flat copy of one record. TrackLevelName is kept so the record can be rebuilt through the
		/// competition data client when loaded.
		/// </summary>
		[Serializable]
		private sealed class LeaderboardSaveData
		{
			public string LeaderboardId;
			public string TrackLevelName;
			public eRewardState RewardState;
			public long HighScore;
			public int TrophyRank;
			public bool TrophyRankSeen;
			public int RunCount;
		}

		/// <summary>
		/// Read-only view of a record handed to callers and to the OnTrophyCollection event.
		/// </summary>
		public interface ILeaderboardMeta
		{
			string LeaderboardId { get; }
			string TrackLevelName { get; }
			eRewardState RewardState { get; }
			bool HasReceivedTrophyRank { get; }
			int TrophyRank { get; }
			long HighScore { get; }
			int RunCount { get; }
		}

		/// <summary>
		/// Value snapshot of a collectable record. HandleUserCollection looks up the live record
		/// again by LeaderboardId, so changed fields in a stale copy have no effect.
		/// </summary>
		public struct PendingReward
		{
			public string LeaderboardId;
			public string TrackLevelName;
			public eRewardState RewardState;
			public ObscuredLong HighScore;
			public int TrophyRank;
		}

		private sealed partial class Leaderboard : ILeaderboardMeta
		{
			public delegate TrackLevelData LoadTrackLevelData(string trackLevelName);

			/// <summary>
			/// TrophyRank -1 marks that no rank has been assigned yet. Both constructors set it
			/// because int defaults to 0.
			/// </summary>
			private Leaderboard()
			{
				TrophyRank = -1;
			}

			/// <summary>
			/// A new record starts as ScoreSubmissionPending with no rank. HighScore keeps the
			/// default value of ObscuredLong, which is 0.
			/// </summary>
			public Leaderboard(Competitions.CompetitionInstance competition)
			{
				LeaderboardId = competition.LeaderboardId;
				TrackLevelName = competition.TrackLevel.name;
				TrophyRank = -1;
				RewardState = eRewardState.ScoreSubmissionPending;
			}

			public string LeaderboardId { get; private set; }
			public string TrackLevelName { get; private set; }
			public eRewardState RewardState { get; private set; }
			public int RunCount { get; set; }
			public bool TrophyRankSeen { get; set; }
			public int TrophyRank { get; set; }
			public ObscuredLong _HighScore { get; set; }

			/// <summary>
			/// Stays false while no score has been submitted, even if a rank was set, such as by
			/// the debug setters before SubmitScore.
			/// </summary>
			public bool HasReceivedTrophyRank
			{
				get
				{
					if (RewardState == eRewardState.ScoreSubmissionPending)
					{
						return false;
					}
					return TrophyRank != -1;
				}
			}

			/// <summary>
			/// Converts the ObscuredLong backing value to a plain long.
			/// </summary>
			public long HighScore
			{
				get
				{
					return _HighScore;
				}
			}
		}

		/// <summary>
		/// Builds a fresh list each call, holding only records in UserCollectionPending, in
		/// dictionary order.
		/// </summary>
		public List<PendingReward> GetPendingRewardsForUser()
		{
			List<PendingReward> results = new List<PendingReward>();
			foreach (Leaderboard leaderboard in mLeaderboardData.Values)
			{
				if (leaderboard.RewardState == eRewardState.UserCollectionPending)
				{
					PendingReward collection = new PendingReward()
					{
						HighScore = leaderboard.HighScore,
						LeaderboardId = leaderboard.LeaderboardId,
						RewardState = leaderboard.RewardState,
						TrackLevelName = leaderboard.TrackLevelName,
						TrophyRank = leaderboard.TrophyRank
					};
					results.Add(collection);
				}
			}
			return results;
		}

		/// <summary>
		/// An unknown id only logs an error. A found record is rewarded at once, whatever its
		/// current state.
		/// </summary>
		public void HandleUserCollection(PendingReward pendingReward)
		{
			Leaderboard leaderboard;
			if (mLeaderboardData.TryGetValue(pendingReward.LeaderboardId, out leaderboard) == false)
			{
				MoonBugHelper.LogError(string.Format("Couldn't find leaderboard to collect from: {0}", pendingReward.LeaderboardId));
				return;
			}

			AwardTrophyCard(leaderboard);
		}

		/// <summary>
		/// The record is marked Done, saved and announced even when no card matches the rank, so a
		/// missing card definition does not leave the reward pending.
		/// </summary>
		private void AwardTrophyCard(Leaderboard leaderboard)
		{
			string trophyCardName = SingletonMonoBehaviour<CardManager>.Instance.GetTrophyCardNameByRank(leaderboard.TrophyRank);
			CardDefinition cardDefinition = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName(trophyCardName);
			if (cardDefinition != null)
			{
				SingletonMonoBehaviour<CardManager>.Instance.AddToInventory(cardDefinition, true);
			}
			else
			{
				UnityEngine.Debug.LogError(string.Format("Failed to locate the card [{0}] for leaderboard [{1}]", leaderboard.TrophyRank, leaderboard.LeaderboardId));
			}

			leaderboard._RewardState = eRewardState.Done;
			SaveToDisk();
			MoonBugHelper.Log(string.Format("User took their trophy card for leaderboard {0}", leaderboard.LeaderboardId));

			if (OnTrophyCollection != null)
			{
				OnTrophyCollection(leaderboard);
			}
		}

		/// <summary>
		/// Sorts ranks by RankIndex in ascending order, then checks each neighbouring pair. If the
		/// score is strictly above the next rank's RankBoundary, the earlier rank qualifies.
		/// Because the order is ascending, the first match has the lowest index and later matches
		/// never replace it. Example with index 1 at 1000, 2 at 500 and 3 at 0: a score of 700
		/// gives rank 1, 300 gives rank 2, and 0 gives rank 3 through the fallback. One rank is
		/// returned as is, and an empty list makes Last throw.
		/// </summary>
		public static SelnoRelClient.Leaderboards.Ranked.LeaderboardRank FindBestRank(long score, IList<SelnoRelClient.Leaderboards.Ranked.LeaderboardRank> ranks)
		{
			List<LeaderboardRank> sortedRanks = new List<LeaderboardRank>(ranks);
			sortedRanks.Sort((LeaderboardRank lhs, LeaderboardRank rhs) => lhs.RankIndex.CompareTo(rhs.RankIndex));

			LeaderboardRank bestValidRank = null;
			for (int ii = 1; ii < sortedRanks.Count; ++ii)
			{
				LeaderboardRank currentRank = sortedRanks[ii - 1];
				LeaderboardRank nextRankBoundary = sortedRanks[ii];
				if (score > nextRankBoundary.RankBoundary)
				{
					if (bestValidRank == null || currentRank.RankIndex < bestValidRank.RankIndex)
					{
						bestValidRank = currentRank;
					}
				}
			}

			if (bestValidRank != null)
			{
				return bestValidRank;
			}

			// If they're not good enough for one of the trophy ranks, we default to the sortedRanks.Last() rank, which will be their base value.
			return sortedRanks.Last();
		}

		/// <summary>
		/// Saving before loading keeps in-memory changes. The round trip also prunes stale records
		/// and drops any whose track data can no longer be loaded.
		/// </summary>
		public void Reload()
		{
			SaveToDisk();
			LoadSaveData();
		}

		/// <summary>
		/// Prunes first, so the array is sized from the count after pruning and removed
		/// competitions never reach storage.
		/// </summary>
		private void SaveToDisk()
		{
			InitialiseLeaderboards();

			SaveData saveData = new SaveData();
			saveData.Leaderboards = new LeaderboardSaveData[mLeaderboardData.Count];
			int index = 0;
			foreach (Leaderboard leaderboardData in mLeaderboardData.Values)
			{
				saveData.Leaderboards[index++] = leaderboardData.GenerateSaveData();
			}

			string json = JsonUtility.ToJson(saveData);
			SingletonMonoBehaviour<User>.Instance.SetSetting(kSaveKey, json);
		}

		/// <summary>
		/// Replaces the in-memory data completely. A missing setting or JSON that does not parse
		/// leaves the dictionary empty. CreateWithSaveData returning null drops that entry, and the
		/// log notes it.
		/// </summary>
		private void LoadSaveData()
		{
			mLeaderboardData.Clear();

			string json;
			SaveData loadedData;
			if (SingletonMonoBehaviour<User>.Instance.GetSetting(kSaveKey, out json) == false)
				return;
			
			loadedData = JsonUtility.FromJson<SaveData>(json);
			if (loadedData == null)
				return;

			StringBuilder logBuilder = new StringBuilder();
			logBuilder.AppendFormat("Loaded {0} Leaderboards", loadedData.Leaderboards.Length);
			for (int i = 0; i < loadedData.Leaderboards.Length; ++i)
			{
				Leaderboard tempLeaderboard = Leaderboard.CreateWithSaveData(loadedData.Leaderboards[i], SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.DataClient.LoadCompetitionDataByName);
				if (tempLeaderboard != null)
				{
					mLeaderboardData.Add(tempLeaderboard.LeaderboardId, tempLeaderboard);
					logBuilder.AppendFormat("\n  {0}) {1} :: {2}", i, tempLeaderboard.LeaderboardId, tempLeaderboard.RewardState);
				}
				else
				{
					logBuilder.AppendFormat("\n  {0}) {1} :: {2} - Dropped due to data client load failure", i, loadedData.Leaderboards[i].LeaderboardId, loadedData.Leaderboards[i].TrackLevelName);
				}
			}
			MoonBugHelper.Log(logBuilder.ToString());

			// Makes sure the current competition always has a record after loading. The follow-up
			// save also prunes the data that was just loaded.
			if (SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition != null)
			{
				TryGenerateLeaderboardData(SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.CurrentCompetition, true);
			}
		}

		/// <summary>
		/// Expiry is the time left in the competition plus the server's collection window. Example:
		/// 2 hours left is 7,200,000 ms, and a 24-hour window adds 86,400,000 ms, giving
		/// 93,600,000. After the end time the first part is negative and shortens the expiry.
		/// </summary>
		public SelnoRelClient.Valteria.Leaderboard.SubmitScore CreateRequestSubmitScore(Competitions.CompetitionInstance instance, long score)
		{
			TimeSpan competitionTimeLeft = instance.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow;
			long expiryTimeFromNowInMs = (long)competitionTimeLeft.TotalMilliseconds;

			SelnoRelClient.Valteria.Leaderboard.SubmitScore toSubmit = new SelnoRelClient.Valteria.Leaderboard.SubmitScore();
			toSubmit.CompetitionIdentifier = instance.LeaderboardId;
			toSubmit.Expiry = expiryTimeFromNowInMs + (SingletonMonoBehaviour<Competitions.CompetitionController>.Instance.DataServer.LeaderboardMaxCollectionWindowHours * kMillisecondsInHour);
			toSubmit.Score = score;
			return toSubmit;
		}

		/// <summary>
		/// Does nothing for an unknown id. The rank is chosen from the stored high score, not from
		/// any score in the response.
		/// </summary>
		public void RegisterLatestLeaderboardRank(string leaderboardId, IList<SelnoRelClient.Leaderboards.Ranked.LeaderboardRank> ranks)
		{
			Leaderboard leaderboard = GetLeaderboardInternal(leaderboardId);
			if (leaderboard == null)
				return;

			LeaderboardRank bestRank = FindBestRank(leaderboard.HighScore, ranks);
			SetCurrentLeaderboardRank(leaderboardId, bestRank.RankIndex);
		}

		/// <summary>
		/// Only a real change resets TrophyRankSeen and saves, so setting the same rank again is a
		/// no-op.
		/// </summary>
		public void SetCurrentLeaderboardRank(string leaderboardId, int rankIndex)
		{
			Leaderboard leaderboard;
			if (mLeaderboardData.TryGetValue(leaderboardId, out leaderboard) == false)
				return;

			if (rankIndex != leaderboard.TrophyRank)
			{
				leaderboard.TrophyRank = rankIndex;
				leaderboard.TrophyRankSeen = false;

				SaveToDisk();
			}
		}

		public ILeaderboardMeta GetLeaderboardMeta(string leaderboardId)
		{
			return GetLeaderboardInternal(leaderboardId);
		}

		private Leaderboard GetLeaderboardInternal(string leaderboardId)
		{
			Leaderboard leaderboard;
			if (mLeaderboardData.TryGetValue(leaderboardId, out leaderboard) == false)
			{
				return null;
			}

			return leaderboard;
		}

		/// <summary>
		/// Both overloads ignore unknown ids and save on every call for a known id, even when the
		/// rank was already seen.
		/// </summary>
		public void SetLeaderboardRankAsSeen(ILeaderboardMeta meta)
		{
			SetLeaderboardRankAsSeen(meta.LeaderboardId);
		}

		public void SetLeaderboardRankAsSeen(string leaderboardId)
		{
			Leaderboard leaderboard = GetLeaderboardInternal(leaderboardId);
			if (leaderboard != null)
			{
				leaderboard.TrophyRankSeen = true;
				SaveToDisk();
			}
		}

		/// <summary>
		/// Scores are accepted from StartTimeUTC until one hour after EndTimeUTC. The record must
		/// already exist, because the indexer below throws KeyNotFoundException for an unknown id.
		/// </summary>
		public void SubmitScore(Competitions.CompetitionInstance instance, long score)
		{
			if (SelnoRelClient.SelnoRelTime.UtcNow > instance.EndTimeUTC.AddHours(1.0))
			{
				MoonBugHelper.LogError("Attempt to submit a score to a leaderboard that has finished");
				return;
			}
			if (SelnoRelClient.SelnoRelTime.UtcNow < instance.StartTimeUTC)
			{
				MoonBugHelper.LogError("Attempt to submit a score to a leaderboard that hasn't started");
				return;
			}
			
			Leaderboard leaderboard = mLeaderboardData[instance.LeaderboardId];
			// Counted for every accepted submission, including ones that do not beat the high
			// score.
			leaderboard.RunCount++;
			if (score < leaderboard.HighScore)
			{
				score = leaderboard.HighScore; // We won't send them a higher score than what they've set, it could be them reporting points earned from an entire run, when the leaderboard just tracks their highest
			}
			else
			{
				leaderboard._HighScore = score;
				if (leaderboard.RewardState == eRewardState.ScoreSubmissionPending)
				{
					// If they've not submit a score before on this leaderboard (primed) we want to prep our leaderboard for collection so when we sync up the server we will poll them for their interest
					leaderboard._RewardState = eRewardState.ServerCollectionPending;
				}
			}

			// The local record is saved before sending, so the new high score and state stay even
			// if the request fails.
			SaveToDisk();

			SelnoRelClient.Valteria.Leaderboard.SubmitScore toSubmit = CreateRequestSubmitScore(instance, score);
			toSubmit.selnorelRequestCompleteCallback = (SelnoRelRequest inner) =>
			{
				// For now we don't care about the response
			};
			SingletonMonoBehaviour<GameController>.Instance.selnoRelter.Send(toSubmit);
			MoonBugHelper.Log(string.Format("Submitting Leaderboard score to Id {0}", toSubmit.CompetitionIdentifier));
		}

		/// <summary>
		/// Fetches ranks and awards the trophy card in the same callback, skipping the
		/// UserCollectionPending step that the polling path goes through.
		/// </summary>
		private void TryCreateLeaderboard(Leaderboard leaderboard)
		{
			SelnoRelClient.Valteria.Leaderboard.GetLeaderboard requestGetLeaderboard = new SelnoRelClient.Valteria.Leaderboard.GetLeaderboard()
			{
				CompetitionIdentifier = leaderboard.LeaderboardId,
				selnorelRequestCompleteCallback = (SelnoRelRequest request) =>
				{
					RegisterLatestLeaderboardRank(leaderboard.LeaderboardId, ((SelnoRelClient.Leaderboards.Ranked.GetRankedLeaderboardResponse)request.selnorelResponse).Ranks);
					AwardTrophyCard(leaderboard);
				}
			};
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(requestGetLeaderboard, new SelnoRelClient.BasicSelnoRelter.Options { errorMode = BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect });
		}

		#region Debug Console
		/// <summary>
		/// Writes one line per rank index and boundary, then one line per entry. Entries are
		/// numbered from 0 and the player's own entry is prefixed.
		/// </summary>
		public static void FormatLeaderboardResponse(StringBuilder builder, SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response)
		{
			builder.AppendLine("HasBeenCollected: " + response.HasBeenCollected);
			builder.AppendLine("Ranks: " + response.Ranks.Length);
			for (int i = 0; i < response.Ranks.Length; ++i)
			{
				LeaderboardRank rank = response.Ranks[i];
				builder.AppendLine("  Rank: [" + rank.RankIndex);
				builder.AppendLine("  Boundary: [" + rank.RankBoundary);
				for (int ii = 0; ii < rank.Entries.Length; ++ii)
				{
					LeaderboardEntry entry = rank.Entries[ii];
					builder.AppendLine(string.Format("    {0}{1}. points[{2}] user[{3}]", entry.IsMe ? "ME! " : "", ii, entry.Score, entry.User.DisplayName));
				}
			}
		}

		/// <summary>
		/// Asks the server to fill the given leaderboard with scores between minScore and maxScore.
		/// No local record is touched.
		/// </summary>
		public void DebugPopulateLeaderboard(string competitionIdentifier, long minScore, long maxScore)
		{
			SelnoRelClient.Valteria.LeaderboardTools.PopulateLeaderboard toPopulate = new SelnoRelClient.Valteria.LeaderboardTools.PopulateLeaderboard
			{
				CompetitionIdentifier = competitionIdentifier,
				MinScore = minScore,
				MaxScore = maxScore
			};
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(toPopulate, new SelnoRelClient.BasicSelnoRelter.Options { errorMode = BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect });
		}
		/// <summary>
		/// Sends a raw score with a fixed 48-hour expiry of 172,800,000 ms, bypassing the window
		/// checks, the high-score handling and the local record.
		/// </summary>
		public void DebugSubmitScore(string competitionIdentifier, long score)
		{
			List<SelnoRelClient.SelnoRelRequest> requests = new List<SelnoRelClient.SelnoRelRequest>();
			requests.Add(new SelnoRelClient.Valteria.Leaderboard.SubmitScore()
			{
				CompetitionIdentifier = competitionIdentifier,
				Score = score,
				Expiry = kMillisecondsInHour * 48
			});
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(requests.ToArray(), new SelnoRelClient.BasicSelnoRelter.Options { errorMode = BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect });
		}

		/// <summary>
		/// Prints the formatted server response through LocalLog. Local ranks and states are not
		/// updated.
		/// </summary>
		public void DebugGetLeaderboard(string competitionIdentifier)
		{
			List<SelnoRelClient.SelnoRelRequest> requests = new List<SelnoRelClient.SelnoRelRequest>();
			requests.Add(new SelnoRelClient.Valteria.Leaderboard.GetLeaderboard()
			{
				CompetitionIdentifier = competitionIdentifier,
				selnorelRequestCompleteCallback = (SelnoRelRequest request) =>
				{
					SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response = (SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse)request.selnorelResponse;
					StringBuilder sb = new StringBuilder();
					FormatLeaderboardResponse(sb, response);

					LocalLog(sb.ToString());
				}
			});
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(requests.ToArray(), new SelnoRelClient.BasicSelnoRelter.Options { errorMode = BasicSelnoRelter.ErrorMode.DisplayMessageAndReconnect });
		}

		/// <summary>
		/// The callback reports only an error or an unexpected response type. A successful
		/// collection changes nothing locally.
		/// </summary>
		public void DebugCollectReward(string competitionIdentifier)
		{
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(new SelnoRelClient.Valteria.Leaderboard.CollectReward()
			{
				CompetitionIdentifier = competitionIdentifier,
				selnorelRequestCompleteCallback = (SelnoRelRequest request) =>
				{
					SelnoRelClient.Valteria.Leaderboard.CollectRewardResponse response = request.selnorelResponse as SelnoRelClient.Valteria.Leaderboard.CollectRewardResponse;
					if (request.selnorelError != null)
					{
						UnityEngine.Debug.LogError(string.Format("Something went wrong! [{0}]", request.selnorelError.message));
						return;
					}
					if (response == null)
					{
						UnityEngine.Debug.LogError("Invalid Server Response");
						return;
					}
				}
			});
		}

		/// <summary>
		/// Like DebugCollectReward, the callback only reports failures, and the per-id results in
		/// the response are not read.
		/// </summary>
		public void DebugCheckRewardCollection(string[] competitionIdentifiers)
		{
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(new SelnoRelClient.Valteria.Leaderboard.CollectionQuickCheck()
			{
				CompetitionIdentifiers = competitionIdentifiers,
				selnorelRequestCompleteCallback = (SelnoRelRequest request) =>
				{
					SelnoRelClient.Valteria.Leaderboard.CollectionQuickCheckResponse response = request.selnorelResponse as SelnoRelClient.Valteria.Leaderboard.CollectionQuickCheckResponse;
					if (request.selnorelError != null)
					{
						UnityEngine.Debug.LogError(string.Format("Something went wrong! [{0}]", request.selnorelError.message));
						return;
					}
					if (response == null)
					{
						UnityEngine.Debug.LogError("Invalid Server Response");
						return;
					}
				}
			});
		}
		#endregion
	}
}
