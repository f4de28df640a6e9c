using UnityEngine;

[ExecuteInEditMode]
public class CameraTrackObjectLayerView : TrackObjectLayerView
{
    public CameraTrackObjectData cameraData { get { return (CameraTrackObjectData)data; } }

    protected override string GetTrackObjectTypeName()
    {
        return "Camera " + cameraData.CameraIdentifier;
    }

    protected override void DrawGizmos(bool isSelected)
    {
        base.DrawGizmos(isSelected);

        Vector3 objPos;
        Quaternion objRot;
        Vector3 objScale;
        GetObjectPosition(out objPos, out objRot, out objScale);

        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(objPos, Vector3.one);
        Gizmos.DrawRay(objPos, objRot * Vector3.forward * 5f);
    }
}
