using UnityEngine;

/// <summary>
/// Lets a view hand out its transform and game object through the interface;
/// CameraTrackObjectTrackView implements it explicitly.
/// </summary>
public interface ITrackView
{
    Transform transform { get; }
    GameObject gameObject { get; }
}
