/*
 * Empty abstract asset base for the data a State receives through its Data property.
 */
using UnityEngine;

namespace FFStates
{
	public abstract class StateData : ScriptableObject
	{
	}
}
