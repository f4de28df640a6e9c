/// <summary>
/// The popup shown when a purchase costs more Kudos than the player has.
/// </summary>
public class CantAffordKudos : CantAffordPopup<CantAffordKudos>
{
	protected override string BalanceKey
	{
		get
		{
			return Constants.kCurrencyKey_Kudos;
		}
	}

	protected override void ScrollStoreToCurrency(SwipeMainMenu mainMenu)
	{
		mainMenu.ScrollToKudosHeader();
	}
}
