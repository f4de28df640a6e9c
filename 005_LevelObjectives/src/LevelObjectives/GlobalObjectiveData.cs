using UnityEngine;

namespace LevelObjectives
{
	/// <summary>
	/// Data shared by every level objective, set on the objective manager.
	/// </summary>
	[CreateAssetMenu(menuName = "Objectives/Global Objective Data")]
	public class GlobalObjectiveData : ScriptableObject
	{
	}
}
