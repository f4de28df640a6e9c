namespace GameLeaderboards
{
	/// <summary>
	/// A leaderboard trophy by its rank index: 1 is the top rank (LeaderboardController.kTopRankIndex).
	/// </summary>
	public enum eTrophyRank
	{
		Rank1 = 1,
		Rank2,
		Rank3,
		Rank4,
		Rank5,
		Rank6,
		Rank7,
		Rank8,
		Rank9,
		Rank10
	}
}
