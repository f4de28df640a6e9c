/// <summary>
/// Empty base for the data passed to a perk when it triggers.
/// </summary>
public class PerkDataBase
{
}
