/// <summary>
/// How a track object is placed relative to the floor and the sky (boost) zone.
/// </summary>
public enum eTrackObjectSkyMode
{
	Floor,
	SkyZone,
	NotInSkyZone
}
