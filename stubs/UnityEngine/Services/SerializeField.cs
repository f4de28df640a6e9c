// Stand-in for the engine's SerializeField: marks a private field as serialized.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }
}
