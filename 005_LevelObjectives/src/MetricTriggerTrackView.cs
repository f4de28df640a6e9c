/*
 * Track view for metric triggers that exposes its data typed as MetricTriggerData and offers a
 * static entry point to send a game object's metrics.
 */
using UnityEngine;

public class MetricTriggerTrackView : TriggerObjectTrackView
{
	// ===================================================================
	public new MetricTriggerData data
	{
		get { return (MetricTriggerData) (ITriggerObject)base.data; }
	}

	// ===================================================================
	public override void OnAppliedToTrack(TrackBase track, TrackServiceProvider services, TrackLayerCache layer, ResourceMan.Context context, ITrackObjectData trackViewData, float offsetX, float offsetY, float laneHeight)
	{
		base.OnAppliedToTrack(track, services, layer, context, trackViewData, offsetX, offsetY, laneHeight);
	}

	// ===================================================================
	public static void SendMetrics(GameObject obj)
	{
		// Does nothing when the object is null, has no MetricTriggerTrackView, or that view has no
		// data; otherwise it forwards to MetricTriggerData.SendMetrics.
		if (obj != null)
		{
			MetricTriggerTrackView track = obj.GetComponent<MetricTriggerTrackView>();
			if (track != null && track.data != null)
			{
				track.data.SendMetrics();
			}
		}
	}
}
