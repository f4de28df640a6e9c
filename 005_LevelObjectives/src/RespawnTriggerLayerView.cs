using UnityEngine;

[ExecuteInEditMode]
public class RespawnTriggerLayerView : TriggerObjectLayerView
{
    protected override string GetTrackObjectTypeName()
    {
        return "Respawn";
    }

    protected override void DrawGizmos(bool isSelected)
    {
        base.DrawGizmos(isSelected);

        Vector3 objPos;
        Quaternion objRot;
        Vector3 objScale;
        GetObjectPosition(out objPos, out objRot, out objScale);

        // The respawn point sits on the floor under the trigger.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(objPos + objRot * new Vector3(0f, -0.5f * data.size.y, 0f), 0.5f);
    }
}
