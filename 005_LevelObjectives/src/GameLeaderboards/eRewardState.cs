namespace GameLeaderboards
{
	/// <summary>
	/// Where a leaderboard's trophy reward stands: waiting for the player's score, waiting for the
	/// server's ranking, waiting for the player to collect it, or finished. Saved as its number.
	/// </summary>
	public enum eRewardState
	{
		ScoreSubmissionPending,
		ServerCollectionPending,
		UserCollectionPending,
		Done
	}
}
