using UnityEngine;

[ExecuteInEditMode]
public class CameraTrackObjectLayerView : TrackObjectLayerView
{
    /// <summary>
    /// The cast throws if data is not a CameraTrackObjectData.
    /// </summary>
    public CameraTrackObjectData cameraData { get { return (CameraTrackObjectData)data; } }

    protected override string GetTrackObjectTypeName()
    {
        // The shown name includes the camera's identifier.
        return "Camera " + cameraData.CameraIdentifier;
    }
}
