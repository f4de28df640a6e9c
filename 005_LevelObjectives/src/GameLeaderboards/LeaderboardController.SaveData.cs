namespace GameLeaderboards
{
	public partial class LeaderboardController
	{
		/// <summary>
		/// User setting holding every leaderboard's save data as JSON.
		/// </summary>
		private const string kSaveKey = "LeaderboardController_SaveData";

		private void LocalLog(string message)
		{
			MoonBugHelper.Log(message, this);
		}

		private sealed partial class Leaderboard
		{
			/// <summary>
			/// The reward state as the controller writes it; RewardState is its read-only face.
			/// </summary>
			public eRewardState _RewardState
			{
				get { return RewardState; }
				set { RewardState = value; }
			}

			public LeaderboardSaveData GenerateSaveData()
			{
				LeaderboardSaveData saveData = new LeaderboardSaveData();
				saveData.LeaderboardId = LeaderboardId;
				saveData.TrackLevelName = TrackLevelName;
				saveData.RewardState = RewardState;
				saveData.HighScore = HighScore;
				saveData.TrophyRank = TrophyRank;
				saveData.TrophyRankSeen = TrophyRankSeen;
				saveData.RunCount = RunCount;
				return saveData;
			}

			/// <summary>
			/// Returns null when the saved track level can no longer be loaded.
			/// </summary>
			public static Leaderboard CreateWithSaveData(LeaderboardSaveData saveData, LoadTrackLevelData loadTrackLevelData)
			{
				TrackLevelData trackLevel = loadTrackLevelData(saveData.TrackLevelName);
				if (trackLevel == null)
				{
					return null;
				}

				Leaderboard leaderboard = new Leaderboard();
				leaderboard.LeaderboardId = saveData.LeaderboardId;
				leaderboard.TrackLevelName = saveData.TrackLevelName;
				leaderboard.RewardState = saveData.RewardState;
				leaderboard._HighScore = saveData.HighScore;
				leaderboard.TrophyRank = saveData.TrophyRank;
				leaderboard.TrophyRankSeen = saveData.TrophyRankSeen;
				leaderboard.RunCount = saveData.RunCount;
				return leaderboard;
			}
		}
	}
}
