/// <summary>
/// The popup shown when a purchase costs more Sparks than the player has.
/// </summary>
public class CantAffordSparks : CantAffordPopup<CantAffordSparks>
{
	protected override string BalanceKey
	{
		get
		{
			return Constants.kCurrencyKey_Sparks;
		}
	}

	protected override void ScrollStoreToCurrency(SwipeMainMenu mainMenu)
	{
		mainMenu.ScrollToCurrencyHeader();
	}
}
