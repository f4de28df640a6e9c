/// <summary>
/// Meta tags of store items.
/// </summary>
public static class ObjectTags
{
	public const string OBJ_TAG_PerformanceNone = "OBJ_TAG_PerformanceNone";
	public const string OBJ_TAG_PerformanceLow = "OBJ_TAG_PerformanceLow";
	public const string OBJ_TAG_PerformanceHigh = "OBJ_TAG_PerformanceHigh";
}
