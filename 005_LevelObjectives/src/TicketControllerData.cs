/*
 * An empty ScriptableObject asset type, creatable from the Unity Assets menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class TicketControllerData : ScriptableObject
{
}
