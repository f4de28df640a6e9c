// Stand-in for the engine's ExecuteInEditMode: the component also runs in the editor; nothing here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
