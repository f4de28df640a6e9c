/*
 * Asset-based objective definition; each concrete subclass creates its runtime ObjectiveInstance.
 */
using UnityEngine;

namespace Objectives
{
    public abstract class ObjectiveDefinition : ScriptableObject
    {
        public abstract ObjectiveInstance CreateInstance();
    }
}
