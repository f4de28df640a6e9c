public static class PlayerPrefsStrings
{
	/// <summary>
	/// User setting that holds the Sparks balance, the same setting StoreManager reads.
	/// </summary>
	public static readonly string PersistentMoneyKey = jf.axu(375759943);
}
