using System;

/// <summary>
/// The decoration levels a track object shows at, one bit per DecorationLevel.
/// </summary>
[Flags]
public enum DecorationLevelFlags
{
	Fastest = 1 << (int)DecorationLevel.Fastest,
	Fast = 1 << (int)DecorationLevel.Fast,
	Simple = 1 << (int)DecorationLevel.Simple,
	Good = 1 << (int)DecorationLevel.Good,
	Beautiful = 1 << (int)DecorationLevel.Beautiful,
	Fantastic = 1 << (int)DecorationLevel.Fantastic
}
