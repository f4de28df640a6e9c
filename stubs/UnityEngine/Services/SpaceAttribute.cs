// Stand-in for the engine's SpaceAttribute: a gap above a field in the inspector.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute()
        {
            this.height = 8f;
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }
}
