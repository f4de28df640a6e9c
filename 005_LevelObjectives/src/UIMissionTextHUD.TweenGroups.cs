public partial class UIMissionTextHUD
{
	/// <summary>
	/// Tween group played when the objective text changes.
	/// </summary>
	public const string kScaleInScaleOut = "ScaleInScaleOut";
}
