using UnityEngine;

/// <summary>
/// Unity runs this component's callbacks in the editor too, not only in play mode.
/// </summary>
[ExecuteInEditMode]
public class RespawnTriggerLayerView : TriggerObjectLayerView
{
    protected override string GetTrackObjectTypeName()
    {
        return "Respawn";
    }
}
