/// <summary>
/// Root names of store item sets; the set's items are named after their root.
/// </summary>
public static class StoreSetNames
{
	public const string Free_AssetRoot = "Free";
	public const string Pass_AssetRoot = "Pass";
}
