/// <summary>
/// Texts of the card and card pack errors and warnings.
/// </summary>
public static class FSStrings
{
	// {0}: the pool, {1}: the template cards found in it.
	public const string CardManagerTemplateCardInPool = "Card pool {0} holds template cards: {1}";
	// {0}: the cards wanted per count, {1}: the unlocked tricks there are.
	public const string CardManagerNonDuplicateTrick = "Could not add a trick that is not a duplicate: {0} cards wanted from {1} unlocked tricks";
	// {0}: the level asked for, {1}: the highest level.
	public const string CardManagerInvalidCardLevel = "Card level {0} is above the maximum level {1}";
	public const string CardManagerNullRewardPackage = "Card pack reward package is null";
	public const string CardManagerUnknownRewardPackage = "Unknown card pack reward package: ";
	public const string CardManagerNoUnlockedTricks = "No unlocked tricks to put in the card pack";
	public const string CardManagerTooManyIterations = "Too many iterations while filling the card pack";
	public const string CardManagerCouldNotAddUniqueTrick = "Could not add a unique trick of rarity ";
	public const string CardManagerRewardPackageEmpty = "Card pack reward package has no generators";
}
