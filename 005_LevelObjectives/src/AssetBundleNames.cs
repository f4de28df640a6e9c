/// <summary>
/// The names of the game's asset bundles.
/// </summary>
public static class AssetBundleNames
{
	/// <summary>
	/// The characters' clothing and wingsuit textures.
	/// </summary>
	public const string CharacterResources = "CharacterResources";
}
