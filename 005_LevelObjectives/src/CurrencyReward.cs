/*
 * Objective reward that grants a random amount of one currency card. PrepareReward picks the
 * amount, GetRewardItemCount reports it and CollectReward adds it to the inventory, so
 * PrepareReward must run first.
 */
using System;
using UnityEngine;

public class CurrencyReward : BaseObjectiveReward
{
	[SerializeField]
	private CardDefinition m_CardType;
	[SerializeField]
	private int m_MinValue;
	[SerializeField]
	private int m_MaxValue;
	[SerializeField]
	private Color m_Colour;

	public int RewardValue { get; private set; }

	public CardDefinition CardType { get { return m_CardType; } }

	public override void PrepareReward() 
	{
		// The integer overload of Random.Range excludes the maximum, so a minimum of 10 and a
		// maximum of 20 yields 10 to 19.
		RewardValue = UnityEngine.Random.Range(m_MinValue, m_MaxValue);
	}

	public override CardDefinition[] CollectReward() 
	{
		CardManager.Instance.AddToInventory(m_CardType, true, RewardValue);
		return new CardDefinition[] { m_CardType } ;
	}

	public override int GetRewardItemCount() 
	{
		return RewardValue;
	}

	public override Color GetRewardColour() 
	{
		return m_Colour;
	}

	public override string GetRewardLocalisation()
	{
		return m_CardType.CardText;
	}

	public override void RunValidation()
	{
		base.RunValidation();

		if (m_CardType == null || m_CardType.Category != CardDefinition.CardCategory.Currency)
		{
			throw new ValidationException("Currency card type is invalid", this, null);
		}
	}
}
