/// <summary>
/// User setting keys of the ticket timer.
/// </summary>
public static class DesignerConstants
{
	public const string kSettingTicketRechargeTime = "TicketRechargeTime";
	public const string kSettingTicketTotal = "TicketTotal";
}
