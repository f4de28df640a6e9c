using System;

/// <summary>
/// Which parts of a GameObject its bounds are built from.
/// </summary>
[Flags]
public enum EncapsulateFlags
{
	MeshFilters = 1 << 0,
	Colliders = 1 << 1
}
