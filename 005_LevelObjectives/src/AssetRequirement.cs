/*
 * Holds an asset path, a maximum instance count and a map from string keys to counts.
 */
using System.Collections.Generic;

public class AssetRequirement {
    public string assetPath;
	public int maxInstances;
    public Dictionary<string, int> layerInstanceMap;
}
