/*
 * Serializable pairing of one objective asset path with its reward asset paths, each chosen in the
 * editor by file extension.
 */
using System;
using LevelObjectives;

[Serializable]
public class ObjectiveRewardDescriptor
{
    [HybridAssetPath(null, false, ".objective", HybridAssetPath.ShowMode.BothThemes)]
    public string ObjectivePath;
    [HybridAssetPath(null, false, ".reward", HybridAssetPath.ShowMode.BothThemes)]
    public string[] RewardPaths;
}
