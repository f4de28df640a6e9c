/*
 * Perk that never reports a trigger and only supplies a multiplier, 0.1 by default.
 */
using UnityEngine;

public class Perk_RailMaster : PerkBase
{
	[SerializeField]
	private float _multipler = 0.1f;

	public override bool TriggerPerk( PerkDataBase data )
	{
		return false;
	}

	public override void StopPerk()
	{
	}

	public override float GetMultiplier()
	{
		return _multipler;
	}
}
