using UnityEngine;

/// <summary>
/// The runtime view of one track object: placed on a track instance from its data, then asked
/// to take or return its assets as the player's range moves over it.
/// </summary>
public interface ITrackObjectTrackView
{
    ITrackObjectData iData { get; }
    TrackBase parentTrack { get; }
    GameObject gameObject { get; }
    Transform transform { get; }

    void OnAppliedToTrack(TrackBase track, TrackServiceProvider provider, TrackLayerCache layerCache, ResourceMan.Context context, ITrackObjectData objectData, float splineDist, float trackLength, float layerScale);
    void OnRemovalFromTrack();
    void UpdateAssetsInRange(float rangeStart, float rangeEnd, float padding);
    bool HasAssetsInRange(float rangeStart, float rangeEnd, float padding, TrackLayer.RangeType rangeType);
}
