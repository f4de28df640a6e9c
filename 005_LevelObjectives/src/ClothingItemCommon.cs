/// <summary>
/// Shared values of clothing store items.
/// </summary>
public static class ClothingItemCommon
{
	/// <summary>
	/// Resources path of a clothing item's texture: {0} is the character, {1} the item name.
	/// </summary>
	public const string kResource_TexturePathFormat = "Characters/{0}/{1}";
}
