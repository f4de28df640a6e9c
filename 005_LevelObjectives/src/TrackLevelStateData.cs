/*
 * Empty state-data asset type, creatable from the asset menu, that TrackLevelState casts its base
 * Data to.
 */
using EndlessTrack.Controller;
using UnityEngine;

[CreateAssetMenu(fileName = "TrackLevelStateData.asset", menuName = "Endless/Track Controller States/TrackLevelStateData")]
public class TrackLevelStateData : TrackControllerStateData
{
}
