/*
 * Abstract ScriptableObject base for objective rewards. Subclasses prepare the reward, collect it
 * as card definitions, report an item count, a colour and localisation text; the base class only
 * holds the flag for hiding the reward from the competition table.
 */
using UnityEngine;

public abstract class BaseObjectiveReward : ScriptableObject, ValidationUtility.IValidatable
{
	[SerializeField]
	private bool m_HideInCompetitionTable;
	
	public bool HideInCompetitionTable
	{
		get
		{
			return m_HideInCompetitionTable;
		}
	}
	
	private void RunValidation(bool repair)
	{
	}
	
	/// <summary>
	/// Does nothing by default; subclasses override it to add checks.
	/// </summary>
	public virtual void RunValidation()
	{
	}
	
	public abstract CardDefinition[] CollectReward();
	
	public abstract int GetRewardItemCount();
	
	public abstract void PrepareReward();
	
	public abstract Color GetRewardColour();

	public abstract string GetRewardLocalisation();
}
