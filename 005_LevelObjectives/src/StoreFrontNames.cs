/// <summary>
/// Names of the server's clothing store fronts.
/// </summary>
public static class StoreFrontNames
{
	public const string Clothing = "Clothing";
	public const string ClothingScavenger = "ClothingScavenger";
	public const string ClothingRefinery = "ClothingRefinery";
}
