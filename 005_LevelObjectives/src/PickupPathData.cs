/*
 * Track data for a row of pickups set along a spline over zoneLength, one every spacing units,
 * optionally in the sky zone. Each pickup's offset from the spline combines a base offset, two
 * distance-keyed curves and the manager's global height offset.
 */
using UnityEngine;

public class PickupPathData : TrackObjectData
{
    // Public variables
    public bool skyPickup;

    [HideInInspector]
    public AnimationCurve splineOffsetCurveX = new AnimationCurve();
    [HideInInspector]
    public AnimationCurve splineOffsetCurveY = new AnimationCurve();

    public float zoneLength = 10.0f;
    public float spacing = 4.0f;

    public const float MinSpacing = 0.1f;

    // Public Methods
    public int GetPickupCount(float trueTotalLength)
    {
        // Both ends of the zone count, so 12 units at spacing 4 gives 1 + 3 = 4 pickups.
        return (1 + (int)(trueTotalLength / spacing));
    }

    public override float poolingRangeMin { get { return 0; } }
    public override float poolingRangeMax { get { return zoneLength; } }
    public override bool visibleDuringBoost { get { return skyPickup; } }
    public override bool destroyOnBoostEnd { get { return false; } }
    public override eTrackObjectSkyMode skyMode { get { return skyPickup ? eTrackObjectSkyMode.SkyZone : eTrackObjectSkyMode.NotInSkyZone; } }

    public override void AddAssetPoolRequirements(IAssetRequirementBuilder builder, float zoneSection)
    {
        // Reserves one model per pickup placed over the zone, for example 10 / 4 gives 3.
        builder.Add(modelPrefabPath, GetPickupCount(zoneLength));
    }

    public virtual void GetPickupSplineOffset(float distFromPickupPath, out Vector3 offsetPos, out Quaternion offsetRot)
    {
        // The offset is held in a Vector2, so the returned offset always has z zero.
        Vector2 pos = splineOffsetPos;

        if (splineOffsetCurveX != null)
        {
            // The curves are keyed by distance from the start of the row, as both callers in the
            // layer view pass, not by distance along the whole spline.
            pos.x += splineOffsetCurveX.Evaluate(distFromPickupPath);
        }

        if (splineOffsetCurveY != null)
        {
            pos.y += splineOffsetCurveY.Evaluate(distFromPickupPath);
        }

        pos.y += StaticTrackServiceProvider.Get().pickupManager.m_PickupYOffset;

        offsetPos = pos;
        offsetRot = Quaternion.Euler(splineOffsetRot);
    }

    public override void GetTotalSplineOffset(out Vector3 pos, out Quaternion rot)
    {
        // No offset for the object as a whole; offsets are applied per pickup through
        // GetPickupSplineOffset.
        pos = Vector3.zero;
        rot = Quaternion.identity;
    }

    public override void MirrorAboutSpline()
    {
        base.MirrorAboutSpline();
        splineOffsetCurveX = splineOffsetCurveX.MirrorY();
    }
}
