/*
 * Asset-backed settings for the play level state, holding the grace period that PlayLevelState
 * resets its end-game cooldown to while a ramp jump is in progress.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using FFStates;
using UnityEngine;

namespace GameStates
{
	[CreateAssetMenu(fileName = "PlayLevelStateData.asset", menuName = "GameStates/PlayLevelStateData")]
	public class PlayLevelStateData : GameStateDataBase
	{
		[Tooltip("When the state says a game can end, we give it a little grace to ensure the response is stable. Eg reaching the end of a kickOfframp - isGround is true, but won't be next frame.")]
		public float CanEndGameCooldown = 0.2f;
	}
}
