// Stand-in for FullInspector's BaseScriptableObject<TSerializer>: a ScriptableObject whose fields the engine stand-in serializes by its own rules.
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseScriptableObject<TSerializer> : ScriptableObject
    {
    }
}
