/*
 * Requirement dictionary keyed by type. When DebugUtil is enabled, a key that isn't a Component
 * type is logged but still added.
 */
using System;
using UnityEngine;

public class ObjectRequirementDictionary : RequirementDictionary<Type>, IObjectRequirementBuilder
{
    public ObjectRequirementDictionary(int count) : base(count)
    {
    }

    public override void Add( Type key, int value = 1 )
    {
        if(DebugUtil.enabled)
            if (!(typeof(Component).IsAssignableFrom(key)))
                Debug.LogError("Attempted to request instances of a type that is not a Component: " + key.Name);

        base.Add( key, value );
    }
}
