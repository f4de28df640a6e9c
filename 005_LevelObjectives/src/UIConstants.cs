public static class UIConstants
{
	/// <summary>
	/// Text a cost label is reset to when the cost display is disabled.
	/// </summary>
	public const string kSetAsDefault = "SetAsDefault";

	/// <summary>
	/// Atlas sprite of the Sparks currency icon.
	/// </summary>
	public const string kSprite_CurrencySparkIcon = "Sprite_CurrencySparkIcon";

	/// <summary>
	/// Atlas sprite of the Kudos currency icon.
	/// </summary>
	public const string kSprite_CurrencyKudosIcon = "Sprite_CurrencyKudosIcon";
}
