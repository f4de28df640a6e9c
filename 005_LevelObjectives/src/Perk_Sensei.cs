/*
 * Perk that, while active, plays a particle effect attached to the player's skateboard. It also
 * always reports a fixed multiplier, 0.2 by default.
 */
using UnityEngine;

public class Perk_Sensei : PerkBase
{
	public bool HasParticles
	{
		get
		{
			return this._particleEffect != null;
		}
	}

	public override bool TriggerPerk(PerkDataBase a)
	{
		// Only the first trigger spawns and attaches an instance, so repeated triggers return true
		// without stacking effects.
		if (this._particleInstance == null)
		{
			this._particleInstance = Object.Instantiate<ParticleSystem>(this._particleEffect);
			Generic.ObjectAttach(this._particleInstance.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform);
			this._particleInstance.Play();
		}
		return true;
	}

	public override void StopPerk()
	{
		if (this._particleInstance != null)
		{
			this._particleInstance.Stop();
			// Clearing the reference lets the next trigger spawn a fresh instance.
			this._particleInstance = null;
		}
	}

	public override float GetMultiplier()
	{
		return this._multiplier;
	}

	[SerializeField]
	private ParticleSystem _particleEffect;

	private ParticleSystem _particleInstance;

	[SerializeField]
	private float _multiplier = 0.2f;
}
