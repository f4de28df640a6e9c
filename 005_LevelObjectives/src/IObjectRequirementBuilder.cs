using System;

/// <summary>
/// Collects how many instances of each view component type a layer needs.
/// </summary>
public interface IObjectRequirementBuilder
{
    void Add(Type type, int count = 1);
}
