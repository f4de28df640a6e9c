/*
 * Achievement that adds one progress step the first time a "Water" particle plays after each
 * respawn or new game. Player actions arm a flag and the particle event uses it up, so several
 * water splashes in one run count only once.
 */
using UnityEngine;
using MiniJSON;


[CreateAssetMenu(menuName="Achievements/Water Dip")]
public class WaterBailAchievement : FFAchievements.FFAchievementData
{
	private bool m_AchievementLookout;

	protected override void OnActivated()
	{
		// A missing "Water" entry is only logged; the subscriptions still go ahead.
		if(!TrackParticleMgr.Instance.GetParticleNames().Contains("Water"))
		{
			Debug.LogError("Tried to find achievement particle for water but it doesnt exist", this);
		}
		TrackParticleMgr.Instance.OnPlayParticles += ParticlesPlayed;
		PlayerController.Instance.CharacterActionCallback += ParticlesPlayed;
	}

	private void ParticlesPlayed(PlayerController.eAction action)
	{
		if (action == PlayerController.eAction.Respawn || action == PlayerController.eAction.NewGame) {
			m_AchievementLookout = true;
		}
	}


	public override void OnDeactivated()
	{
		TrackParticleMgr.Instance.OnPlayParticles -= ParticlesPlayed;
		PlayerController.Instance.CharacterActionCallback -= ParticlesPlayed;
	}

	private void ParticlesPlayed(string particleName)
	{
		if( m_AchievementLookout && particleName == "Water")
		{
			IncrementProgress(1);
			// Disarmed until the next Respawn or NewGame action.
			m_AchievementLookout = false;
		}
	}
}
