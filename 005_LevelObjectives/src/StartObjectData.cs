using UnityEngine;

/// <summary>
/// A place on the track where the player can start a level, and the direction the player runs
/// from there.
/// </summary>
public class StartObjectData : TrackObjectData
{
    [Header("Start")]
    [SerializeField]
    private bool _forwardsDirection = true;

    public bool ForwardsDirection
    {
        get { return _forwardsDirection; }
        set { _forwardsDirection = value; }
    }
}
