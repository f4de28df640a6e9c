/*
 * Perk that, on each trigger, instantiates its particle effect, hands it with the skateboard root
 * to Generic.ObjectAttach and plays it; it gives a score bonus, 100 by default.
 */
using System;
using UnityEngine;

public class Perk_BornToGrind : PerkBase
{
	[SerializeField]
	private ParticleSystem _particleEffect;

	[SerializeField]
	private int _scoreBonus = 100;

	public override bool TriggerPerk( PerkDataBase data )
	{
		ParticleSystem p = UnityEngine.Object.Instantiate( _particleEffect );
		Generic.ObjectAttach( p.transform, SingletonMonoBehaviour<PlayerController>.Instance.SkateboardRoot.transform );		
		p.Play();	

		return true;
	}

	public override int GetScoreBonus()
	{
		return _scoreBonus;
	}

	public override void StopPerk()
	{
	}
}
