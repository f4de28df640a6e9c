public static class Const
{
	/// <summary>
	/// Tag of the panels that belong to the camera transition, which GetAndDisableActivePanels leaves
	/// alone.
	/// </summary>
	public const string k_transitionCameraTag = "transitionCameraTag";
}
