/// <summary>
/// Names of the server's store fronts and items.
/// </summary>
public static class Store_Consts
{
	public static class StoreFronts
	{
		public const string PACKS = "PACKS";
	}

	public static class ItemNames
	{
		/// <summary>
		/// The prefix of the first pack's item names.
		/// </summary>
		public const string PACK_STARTER = "PACK_STARTER";
	}
}
