/// <summary>
/// Begin is an alias of Input, so both equal 0 and compare equal; Output is 1.
/// </summary>
public enum TrackConnectionDirection
{
	Input,
	Output,
	Begin = Input
}
