/// <summary>
/// None is -1, so Day, the next member, takes the implicit value 0.
/// </summary>
public enum ThemeEnum
{
	None = -1,
	Day
}
