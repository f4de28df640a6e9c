/*
 * Perk that, on each trigger, instantiates its particle effect, hands it with the skateboard root
 * to Generic.ObjectAttach and plays it; its multiplier is 0.2 by default.
 */
using System;
using UnityEngine;

public class Perk_Heaven : PerkBase
{
	[SerializeField]
	private ParticleSystem _particleEffect;

	[SerializeField]
	private float _multiplier = 0.2f;

	public override bool TriggerPerk( PerkDataBase data )
	{
		ParticleSystem p = UnityEngine.Object.Instantiate( _particleEffect );
		Generic.ObjectAttach( p.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform );
		p.Play();
		return true;
	}

	public override float GetMultiplier()
	{
		return _multiplier;
	}

	public override void StopPerk()
	{
	}
}
