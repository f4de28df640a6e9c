/*
 * Describes one queued track piece: its prefab path, theme context, speed, approximate length,
 * offset, per-layer prefab paths and caller data. Clear returns every field to its unset value so
 * the item can be reused, and CopyFrom copies every field from another item. Reference fields are
 * copied by reference.
 */
using System;

using ResourceMan;

using UnityEngine;

[Serializable]
public class TrackQueueItem
{
    /// <summary>
    /// Four layers with values 0 to 3; kLayerIdMax equals that count.
    /// </summary>
    public enum eLayerId : int {
        BaseMesh,
        Decoration,
        LaneItem,
        BoostLayer
    }

    [Header("Name & Theme")]
    [ResManAsset ("Prefabs/Track Prefabs/",".prefab")]
    public string trackPrefabPath;
    public ResourceMan.Context themeContext;
    /// <summary>
    /// Sentinel meaning no speed has been chosen.
    /// </summary>
    public const float kSpeedNotSet = -1f;
    public float speed = kSpeedNotSet;
    /// <summary>
    /// Clear sets this to -1, while a new item starts at 0.
    /// </summary>
    public float approxLength;
    public Vector3 trackOffset;

    [Header("Layers")]
    [ResManAsset("Prefabs/Track Layers/Base Meshes",".prefab")]
    public string baseMesh;
    public const int kLayerIdMax = 4;

    [ResManAsset("Prefabs/Track Layers/Decorations",".prefab")]
    public string decoration;

    [ResManAsset("Prefabs/Track Layers/BoostLayers",".prefab")]
    public string boostLayer;

    [ResManAsset("Prefabs/Track Layers/LaneItems",".prefab")]
    public string laneitem;

    /// <summary>
    /// Copied by reference in CopyFrom and dropped in Clear.
    /// </summary>
    public object userData;

    public string ToStringShort () => string.Format ("trackPrefabPath: {0}, laneitem: {1}, baseMesh: {2}", trackPrefabPath, laneitem, baseMesh);

    /// <summary>
    /// Resets every field, including userData, to its unset value.
    /// </summary>
    public void Clear () {
        laneitem = baseMesh = decoration = boostLayer = null;
        themeContext = null;
        speed = kSpeedNotSet;
        approxLength = -1f;
        trackPrefabPath = null;
        trackOffset = Vector3.zero;
        userData = null;
    }

    public void CopyFrom (TrackQueueItem source) {
        themeContext = source.themeContext;
        speed = source.speed;
        approxLength = source.approxLength;
        trackPrefabPath = source.trackPrefabPath;
        baseMesh = source.baseMesh;
        decoration = source.decoration;
        boostLayer = source.boostLayer;
        laneitem = source.laneitem;
        trackOffset = source.trackOffset;
        userData = source.userData;
    }
}
