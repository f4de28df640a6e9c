/// <summary>
/// The build's metrics, as keys of the debug console's application data.
/// </summary>
public class BuildMetricsData
{
	public enum eMetrics
	{
		None,
	}
}
