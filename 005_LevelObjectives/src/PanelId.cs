/// <summary>
/// Names of the UI panels that code shows and hides by name.
/// </summary>
public static class PanelId
{
	public const string hud = "hud";
	public const string heartPopup = "heartPopup";
	public const string messagePopup = "messagePopup";
	public const string endlessPoppup = "endlessPoppup";
}
