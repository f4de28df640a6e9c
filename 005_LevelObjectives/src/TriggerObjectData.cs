/*
 * Serialized editor data for a box trigger placed along a track spline, plus factory methods that
 * build preset default, tutorial respawn, metric and boost trigger objects. When the object is
 * applied to a track, TriggerObjectTrackView copies layer, tag, size and name onto a BoxCollider.
 * It then uses maxTriggerCount and directionMode to disable or hide the trigger at run time.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TriggerObjectData : TrackObjectData, ITriggerObject
{
    public enum eDirectionMode
    {
        All,
        Forwards,
        Reverse
    }

    public static Vector3 kDefaultTriggerSize = new Vector3(6f, 10f, 1f);

    [HideInInspector]
    public int layer;
    public string triggerName;

    [HeaderAttribute("Trigger Data")]
    [TooltipAttribute("If zero then it is unlimited ")]
    public int maxTriggerCount;

    [HideInInspector]
    [FormerlySerializedAs("tag")]
    public string triggerTag;

    [TooltipAttribute("Will only show if player is in same direction")]
    public eDirectionMode directionMode = eDirectionMode.All;

    [HideInInspector]
    public Vector3 size = kDefaultTriggerSize;

    public override bool destroyOnBoostEnd { get { return false; } }

    public static TriggerObjectData CreateDefault()
    {
        TriggerObjectData triggerObjectData = new GameObject("TriggerObjectData").AddComponent<TriggerObjectData>();
        triggerObjectData.layer = 14;
        return triggerObjectData;
    }

    public static TriggerObjectData CreateTutorialZone()
    {
        TriggerObjectData triggerObjectData = new GameObject("Trigger Tutorial Zone").AddComponent<TriggerObjectData>();
        triggerObjectData.layer = 14;
        triggerObjectData.triggerTag = "Respawner";
        return triggerObjectData;
    }

    public static TrackObjectData CreateMetric()
    {
        MetricTriggerData metricTriggerData = new GameObject("Metric Trigger Zone").AddComponent<MetricTriggerData>();
        metricTriggerData.layer = 14;
        metricTriggerData.triggerTag = "Metrics";
        metricTriggerData.triggerName = "MetricTrigData";
		metricTriggerData.size = new Vector3( 10f, 10f, 2f );
		metricTriggerData.splineOffsetPos = Vector3.zero;
        return metricTriggerData;
    }

	// Pivots the object horizontally about the current spline point
	public override void MirrorAboutSpline()
	{
		base.MirrorAboutSpline();
		
		// The mirrored name is written back into triggerName through the out argument.
		TrackSystemHelper.TryMirrorAssetPath( triggerName, out triggerName );
	}

    internal static TrackObjectData CreateDefaultBoostTrigger()
    {
        TriggerObjectData triggerObjectData = new GameObject("BoostTrig").AddComponent<TriggerObjectData>();
        triggerObjectData.layer = 8;
        triggerObjectData.triggerTag = "BoostTrig";
        triggerObjectData.triggerName = "0";
        return triggerObjectData;
    }
}
