/*
 * Serializable pair of a track prefab path and an instance count.
 */
using System;
using ResourceMan;

[Serializable]
public class TrackPrefabInfo
{
    [ResManAsset("Prefabs/Track Prefabs/", ".prefab")]
    public string trackPrefabPath;

    public int instances;
}
