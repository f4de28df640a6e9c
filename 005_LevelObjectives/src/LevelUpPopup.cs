/*
 * Builds the level-up popup. Showing it writes the player's current XP level into the label, then
 * refills the card grid. The grid gets one summary card for each trick card whose pack has a
 * minimum XP level exactly equal to that level. Each card is also raised through OnCardUnlocked
 * with a quantity of 0. Both lookups read XPManager's CurrentXPLevel, so the level must already be
 * updated before ShowMenu runs.
 */
using System.Linq;
using UnityEngine;

public class LevelUpPopup : UISingletonScreen<LevelUpPopup>
{
	[SerializeField] private GameObject m_SummaryCardPrefab;

	[SerializeField] private UILabel m_LevelLabel;
	[SerializeField] private UIGrid m_CardGrid;
	[SerializeField] private UIButton m_CloseButton;

	private TweenGroupController m_TweenGroupController;
	private EventDelegate m_OnEndTweenCallback;

	public delegate void CardUnlocked(CardDefinition card, int quantity);
	public event CardUnlocked OnCardUnlocked;

	protected override string m_ScreenName { get { return this.name; } }

	public override void ShowMenu()
	{
		base.ShowMenu();

		UpdateLevelLabel();
		UpdateNewAvailableCards();
	}

	public override void HideMenu()
	{
		base.HideMenu();
	}

	private void UpdateLevelLabel()
	{
		int level = SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel;
		m_LevelLabel.text = level.ToString();
	}

	private void UpdateNewAvailableCards()
	{
		ClearCardGrid(m_CardGrid);

		// The match is on equality, so cards from packs unlocked at earlier levels are left out.
		TrickCardDefinition[] trickCardsInPacks = SingletonMonoBehaviour<CardManager>.Instance.GetAllTrickCards().Where(c => SingletonMonoBehaviour<CardManager>.Instance.FindCardPackMinimumXPLevel(c) == SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel).ToArray();
		CardDefinition[] newTrickCards = trickCardsInPacks;

		for (int i = 0; i < newTrickCards.Length; i++)
		{
			LocalisableString cardText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(newTrickCards[i].CardText);

			// AddChild creates a copy of the prefab under the grid, and the copy is switched on
			// explicitly on the next line.
			GameObject obj = NGUITools.AddChild(m_CardGrid.gameObject, m_SummaryCardPrefab);
			obj.SetActive(true);
			SummaryCard summaryCard = obj.GetComponent<SummaryCard>();
			summaryCard.Initialise(new CardDefinitionQuantity { Card = newTrickCards[i], Quantity = 0 }, true);

			// Should NOT be gaining these cards.
			if (OnCardUnlocked != null)
			{
				OnCardUnlocked(newTrickCards[i], 0);
			}
		}

		// Reposition runs after all cards are added, so the grid lays them out in one pass.
		m_CardGrid.Reposition();
	}

	private void ClearCardGrid(UIGrid grid)
	{
		// The loop walks backwards because detaching a child shortens the child list and shifts
		// the indexes after it.
		for (int i = grid.transform.childCount - 1; i >= 0; i--)
		{
			Transform child = grid.transform.GetChild(i);
			if (child)
			{
				// Destroy only takes effect at the end of the frame, so detaching first stops
				// Reposition from laying out cards that are about to disappear.
				child.SetParent(null);
				Destroy(child.gameObject);
			}
		}
	}
}
