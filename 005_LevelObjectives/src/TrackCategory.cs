using System;

/// <summary>
/// Members are bit values, so they combine: Random | RandomBridge is 6. An empty mask is None.
/// </summary>
[Flags]
public enum TrackCategory
{
	None = 0,
	Start = 1,
	ManuallyAdded = 512,
	Random = 2,
	RandomBridge = 4
}
