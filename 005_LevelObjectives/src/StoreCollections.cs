/// <summary>
/// Names of the server's store fronts that are read as collections.
/// </summary>
public static class StoreCollections
{
	public const string BonusCards = "BonusCards";
}
