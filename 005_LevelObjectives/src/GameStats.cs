/// <summary>
/// Keeps one persistent integer per stat in a static CachedInt array, built on first use with each
/// entry keyed by the stat's enum name and starting at 0. Every accessor builds it first, so calls
/// can come in any order. Set only ever raises a stat, and Increment ignores zero or negative
/// amounts; both return the current value.
/// </summary>
public static class GameStats
{
	public enum eGameStat : ushort
	{
		XPEarned = 0,
		TotalDistance,
		TotalSparks,
		TotalGoals,
		TotalTargetsHit,
		TotalObstaclesDestroyed,
		TotalRunsCompleted,
		TotalPurchases,
		TotalMysteryBoxesCompleted,
		TotalHiddenRoutes,
		TotalEnemiesJumped,
		_MAX
	};//eGameStat

	static CachedInt[] CachedStats = null;

	static void Initialise()
	{
		if (CachedStats == null)
		{
			CachedStats = new CachedInt[(int)eGameStat._MAX];

			for (int i = 0; i < CachedStats.Length; i++)
			{
				CachedStats[i] = new CachedInt(string.Format("{0}", ((eGameStat)i).ToString()), 0);
			}//for
		}//if
	}//Initialise

	public static int Get(eGameStat eGameStatRef)
	{
		Initialise();
		return CachedStats[(int)eGameStatRef].value;
	}//Get

	public static int Set(eGameStat eGameStatRef, int value)
	{
		if (Get(eGameStatRef) < value)
		{
			Initialise();
			CachedStats[(int)eGameStatRef].value = value;
		}//if

		return CachedStats[(int)eGameStatRef].value;
	}//Set

	public static int Increment(eGameStat eGameStatRef, int value)
	{
		Initialise();

		if (value > 0)
		{
			CachedStats[(int)eGameStatRef].value += value;
		}//if

		return CachedStats[(int)eGameStatRef].value;
	}//Increment
}//GameStats
