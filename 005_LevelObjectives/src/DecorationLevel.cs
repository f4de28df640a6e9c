/// <summary>
/// How much decoration the track carries, lowest first; the same steps as the engine's quality
/// levels. A level's flag in DecorationLevelFlags is 1 shifted by its value.
/// </summary>
public enum DecorationLevel
{
	Fastest,
	Fast,
	Simple,
	Good,
	Beautiful,
	Fantastic
}
