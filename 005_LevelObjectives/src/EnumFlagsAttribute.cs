/*
 * Inspector attribute that keeps the type passed to its constructor.
 */
using UnityEngine;
using System;

public class EnumFlagsAttribute : PropertyAttribute {
    public Type propType;
    public EnumFlagsAttribute(Type aType) {
        propType = aType;
    }
}
