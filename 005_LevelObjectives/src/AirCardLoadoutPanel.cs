/// <summary>
/// Derives from CardLoadoutPanel with an empty constructor and adds nothing else.
/// </summary>
public class AirCardLoadoutPanel : CardLoadoutPanel
{
    public AirCardLoadoutPanel()
    {
    }
}
