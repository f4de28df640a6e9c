/*
 * Layer view for metric triggers that also runs in edit mode: exposes its data typed as
 * MetricTriggerData, names the track object type, and adds a marker to the base gizmos.
 */
using UnityEngine;

// ===================================================================
[ExecuteInEditMode]
public class MetricTriggerLayerView : TriggerObjectLayerView
{
	// ===================================================================
	public new MetricTriggerData data
	{
		get { return (MetricTriggerData)(ITriggerObject)base.data; }
	}

	// ===================================================================
	protected override string GetTrackObjectTypeName()
	{
		return "MetricTriggerData";
	}

	protected override void DrawGizmos(bool drawMeshes)
	{
		base.DrawGizmos(drawMeshes);

		Gizmos.color = Color.green;
		Gizmos.matrix = Matrix4x4.identity;
		// The identity matrix set above keeps this green radius-1 sphere at the object's world
		// position.
		Gizmos.DrawSphere(transform.position, 1);
	}
}
