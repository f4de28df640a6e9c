using System;
using System.Collections.Generic;

/// <summary>
/// One view component type with its instance cap and a per-layer instance count map.
/// </summary>
public class TypeRequirement {
    public Type type;
    public int maxInstances;
    public Dictionary<string, int> layerInstanceMap;
}
