/// <summary>
/// What an animated banner does once its show animation has played.
/// </summary>
public enum ForceState
{
	/// <summary>Stays on screen.</summary>
	None,
	/// <summary>Plays its exit animation and removes itself.</summary>
	Exit
}
