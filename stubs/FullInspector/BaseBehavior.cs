// Stand-in for FullInspector's BaseBehavior<TSerializer>: a MonoBehaviour whose fields the engine stand-in serializes by its own rules.
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseBehavior<TSerializer> : MonoBehaviour
    {
    }
}
