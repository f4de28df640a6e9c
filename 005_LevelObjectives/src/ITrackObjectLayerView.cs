using UnityEngine;

/// <summary>
/// The editing view of one track object inside a track layer prefab.
/// </summary>
public interface ITrackObjectLayerView
{
    MonoBehaviour viewMonoBehaviour { get; }
    bool enabled { get; }
    GameObject gameObject { get; }

    void SetData(ITrackObjectData data);
    void RefreshAll(bool doVisualisation = true);
}
