/// <summary>
/// Track object data that places a trigger volume on the track.
/// </summary>
public interface ITriggerObject
{
}
