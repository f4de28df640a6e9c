/*
 * An empty abstract MonoBehaviour base with no members of its own.
 */
using UnityEngine;

namespace Objectives
{
    public abstract class ObjectiveMgrBase : MonoBehaviour
    {
        
    }
}
