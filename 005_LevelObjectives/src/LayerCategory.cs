using System;

/// <summary>
/// Category bits of a track layer; queue filters test them with and/or masks, so None is no
/// requirement.
/// </summary>
[Flags]
public enum LayerCategory
{
	None = 0
}
