/*
 * Perk that spawns one particle effect on the player's skateboard when triggered and stops it on
 * StopPerk. Its multiplier, 0.2 by default, is returned whether or not it is active.
 */
using UnityEngine;

public class Perk_Tricky : PerkBase
{
	public override bool TriggerPerk(PerkDataBase a)
	{
		// A second trigger while the effect exists does nothing but return true, so effects never
		// stack.
		if (this._particleInstance == null)
		{
			this._particleInstance = Object.Instantiate<ParticleSystem>(this._particleEffect);
			Generic.ObjectAttach(this._particleInstance.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform);
			this._particleInstance.Play();
		}
		return true;
	}

	public override float GetMultiplier()
	{
		return this._multiplier;
	}

	public override void StopPerk()
	{
		if (this._particleInstance != null)
		{
			this._particleInstance.Stop();
			this._particleInstance = null;
		}
	}

	[SerializeField]
	private ParticleSystem _particleEffect;

	private ParticleSystem _particleInstance;

	[SerializeField]
	private float _multiplier = 0.2f;
}
