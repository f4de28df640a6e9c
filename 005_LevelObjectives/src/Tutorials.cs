/// <summary>
/// Tutorial flag names.
/// </summary>
public static class Tutorials
{
	public const string Welcome = "Welcome";
	public const string ReviewFailStateTutorial = "ReviewFailStateTutorial";
}
