using UnityEngine;

/// <summary>
/// A fixed camera placed on the track, found by its identifier, e.g. for an objective's intro.
/// </summary>
public class CameraTrackObjectData : TrackObjectData
{
    [Header("Camera")]
    [Tooltip("Objectives name their intro cameras by this.")]
    [SerializeField]
    private string _cameraIdentifier;
    [SerializeField]
    private float _fieldOfView = 60f;

    public string CameraIdentifier
    {
        get { return _cameraIdentifier; }
        set { _cameraIdentifier = value; }
    }

    public float FieldOfView
    {
        get { return _fieldOfView; }
        set { _fieldOfView = value; }
    }
}
