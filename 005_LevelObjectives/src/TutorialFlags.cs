/// <summary>
/// Names of tutorial flags that are not tutorials themselves.
/// </summary>
public static class TutorialFlags
{
	public const string IsTraining = "IsTraining";
}
