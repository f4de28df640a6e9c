/*
 * Perk that always reports a successful trigger and a fixed multiplier, 0.05 by default.
 */
using UnityEngine;

public class Perk_SpeedOfLight : PerkBase
{
	public override bool TriggerPerk(PerkDataBase a)
	{
		return true;
	}

	public override void StopPerk()
	{
	}

	public override float GetMultiplier()
	{
		return this._speedBoost;
	}

	[SerializeField]
	private float _speedBoost = 0.05f;
}
