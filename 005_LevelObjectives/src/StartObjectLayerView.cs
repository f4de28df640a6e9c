using UnityEngine;

[ExecuteInEditMode]
public class StartObjectLayerView : TrackObjectLayerView
{
    public StartObjectData startData { get { return (StartObjectData)data; } }

    protected override string GetTrackObjectTypeName()
    {
        return startData.ForwardsDirection ? "Start" : "StartReverse";
    }

    protected override void DrawGizmos(bool isSelected)
    {
        base.DrawGizmos(isSelected);

        Vector3 objPos;
        Quaternion objRot;
        Vector3 objScale;
        GetObjectPosition(out objPos, out objRot, out objScale);

        // An arrow the way the player will run.
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(objPos, 1f);
        Gizmos.DrawRay(objPos, objRot * (startData.ForwardsDirection ? Vector3.forward : Vector3.back) * 3f);
    }
}
