using UnityEngine;
using MiscUtil.Collections.Extensions;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class TriggerObjectLayerView : TrackObjectLayerView
{
    public TriggerObjectData data { get { return (TriggerObjectData)base.data; } }

    protected override void RefreshData()
    {
        base.RefreshData();
    }

    public override void RefreshName()
    {
        string ObjectTypeName = string.IsNullOrEmpty(data.triggerName) ? "NO-NAME" : data.triggerName;
        name = string.Format("{0}-{1}-{2}", GetLayerPrefixName(), data.directionMode, ObjectTypeName);
    }

    protected override string GetTrackObjectTypeName()
    {
        return "Trigger";
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDrawGizmos()
    {
        if (ShouldDrawGizmos())
        {
            DrawGizmos(false);
        }
    }

    protected override void OnDrawGizmosSelected()
    {
        if (ShouldDrawGizmos())
        {
            DrawGizmos(true);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void DrawGizmos(bool isSelected)
    {
        base.DrawGizmos(isSelected);

        Vector3 objPos;
        Quaternion objRot;
        Vector3 objScale;
        GetObjectPosition(out objPos, out objRot, out objScale);
        Gizmos.matrix = Matrix4x4.TRS(objPos, objRot, objScale);

        Gizmos.color = new Color(0, 1, 0, 0.05f);
        Gizmos.DrawCube(Vector3.zero, data.size);
        Gizmos.color = new Color(0, 1, 0, 1);
        Gizmos.DrawWireCube(Vector3.zero, data.size);
    }
}
