/// <summary>
/// Track data for a trigger that sets the player's respawn point when the player passes through
/// it; its layer is the respawn layer the player checks.
/// </summary>
public class RespawnTriggerData : TriggerObjectData
{
}
