public partial class UIMenuTransition
{
	/// <summary>
	/// Tween groups of the shutters: closing over the screen, and opening again.
	/// </summary>
	public const string kShutterUpGroup = "ShutterUpGroup";
	public const string kShutterShutDownGroup = "ShutterShutDownGroup";
}
