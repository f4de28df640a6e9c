/*
 * Property attribute carrying one flag, onlyLaneSplines, which defaults to false.
 */
using UnityEngine;

public class TrackLayerSplinePopup : PropertyAttribute
{
    public TrackLayerSplinePopup(bool _onlyLaneSplines = false)
    {
        this.onlyLaneSplines = _onlyLaneSplines;
    }

    public bool onlyLaneSplines { get; private set; }
}
