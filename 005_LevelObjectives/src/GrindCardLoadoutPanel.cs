/// <summary>
/// Adds nothing to CardLoadoutPanel.
/// </summary>
public class GrindCardLoadoutPanel : CardLoadoutPanel
{
    public GrindCardLoadoutPanel()
    {
    }
}
