/*
 * Editor-creatable asset holding a flag to skip the tutorial.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GameController Server Data")]
public class GameControllerServerData : ScriptableObject
{
	[Tooltip("Skips the tutorial if it hasn't been played before")]
	public bool SkipTutorial;
}
