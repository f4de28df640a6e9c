/// <summary>
/// Panel names shared by the game states.
/// </summary>
public static class ScreenConstants
{
	/// <summary>
	/// The panel shown while a run is played: the HUD.
	/// </summary>
	public static readonly string GAMEPLAY_PANEL = PanelId.hud;
}
