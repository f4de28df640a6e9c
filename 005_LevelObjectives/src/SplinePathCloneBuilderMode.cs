/// <summary>
/// Two modes with implicit values: CloneIndividual is 0 and CloneGroup is 1.
/// </summary>
public enum SplinePathCloneBuilderMode
{
	CloneIndividual,
	CloneGroup
}
