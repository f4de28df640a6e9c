using UnityEngine;

/// <summary>
/// Data of one object placed on a track layer: where it sits on which spline, in which layer
/// configurations and qualities it shows, and which pooled assets and views it needs.
/// </summary>
public interface ITrackObjectData
{
    string name { get; set; }
    GameObject gameObject { get; }
    Transform transform { get; }

    int activeConfigs { get; set; }
    DecorationLevelFlags activeQualityFlags { get; }

    string contiguousGroup { get; }
    bool contiguousChild { get; }

    string splineName { get; }
    float layerSplineDist { get; }
    float poolingRangeMin { get; }
    float poolingRangeMax { get; }

    void MirrorAboutSpline();
    void AddAssetPoolRequirements(IAssetRequirementBuilder builder, float weight);
    void AddObjectTypeRequirements(IObjectRequirementBuilder builder);
}
