/*
 * Empty MonoBehaviour, so attaching it adds no behaviour.
 */
using UnityEngine;

public class DebugExceptionWindow : MonoBehaviour
{
}
