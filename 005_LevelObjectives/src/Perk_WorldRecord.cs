/*
 * Perk that never reports a successful trigger but always supplies a fixed multiplier, 0.1 by
 * default.
 */
using UnityEngine;

public class Perk_WorldRecord : PerkBase
{
	public override bool TriggerPerk(PerkDataBase a)
	{
		return false;
	}

	public override void StopPerk()
	{
	}

	public override float GetMultiplier()
	{
		return this._multiplier;
	}

	[SerializeField]
	private float _multiplier = 0.1f;
}
