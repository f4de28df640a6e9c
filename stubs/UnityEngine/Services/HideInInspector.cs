// Stand-in for the engine's HideInInspector: keeps a serialized field out of the inspector.
using System;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }
}
