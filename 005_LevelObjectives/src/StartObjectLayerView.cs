using UnityEngine;

[ExecuteInEditMode]
public class StartObjectLayerView : TrackObjectLayerView
{
    /// <summary>
    /// A direct cast, so it throws InvalidCastException when data holds another type.
    /// </summary>
    public StartObjectData startData { get { return (StartObjectData)data; } }

    protected override string GetTrackObjectTypeName()
    {
        // ForwardsDirection picks "Start"; otherwise the name is "StartReverse".
        return startData.ForwardsDirection ? "Start" : "StartReverse";
    }
}
