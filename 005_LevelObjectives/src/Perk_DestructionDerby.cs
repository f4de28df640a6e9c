/*
 * Perk that takes Perk_DestructionDerbyData and records a localised trick worth the data's base
 * score plus a bonus (500 by default) in the chosen style; it queues the same total on the HUD.
 * For example, base 200 gives 700.
 */
using UnityEngine;

public class Perk_DestructionDerby : PerkBase
{
    [SerializeField]
    [LabelStyle(true)]
    private int m_StyleIndex;

	[SerializeField]
	private int _scoreBonus = 500;

	public override bool TriggerPerk( PerkDataBase data )
	{
        Perk_DestructionDerbyData derbyData = data as Perk_DestructionDerbyData;
        SingletonMonoBehaviour<ScoreController>.Instance.AddTrick(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Perk_Descruction_Derby), derbyData.baseScore + _scoreBonus, m_StyleIndex, null);
        UISingletonScreen<HUDEndlessPage>.Instance.QueueSpotScore(derbyData.baseScore + _scoreBonus);
        return true;
	}

	public override void StopPerk()
	{
	}
}
