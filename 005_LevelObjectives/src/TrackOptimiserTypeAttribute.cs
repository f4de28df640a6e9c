using System;

/// <summary>
/// Marks a track object data type whose enables and disables TrackOptimiser counts; it passes
/// to subclasses, so each data type below a marked one is counted as its own type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class TrackOptimiserTypeAttribute : Attribute
{
}
