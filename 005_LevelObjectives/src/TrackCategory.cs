using System;

/// <summary>
/// Members are bit values, so they combine: Random | RandomBridge is 6. With no zero member, an
/// empty mask prints as 0.
/// </summary>
[Flags]
public enum TrackCategory
{
	Start = 1,
	ManuallyAdded = 512,
	Random = 2,
	RandomBridge = 4
}
