/// <summary>
/// Five categories numbered 0 to 4 in declared order, so reordering changes each member's numeric
/// value.
/// </summary>
public enum eLoadoutCategory
{
	BaseTricksGrind,
	Air,
	Grind,
	Hidden,
	BaseTricksAir
}
