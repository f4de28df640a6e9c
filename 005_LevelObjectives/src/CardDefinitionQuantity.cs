/*
 * Pairs a card definition with a count and builds or merges lists of these pairs. CreateList
 * groups an array by card Name and counts duplicates, keeping the first definition seen.
 * MergeListIntoExistingList matches entries by card reference, adds the quantities and appends
 * unmatched entries. Both search linearly.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardDefinitionQuantity
{
    public CardDefinition Card;
    public int Quantity;

    public static List<CardDefinitionQuantity> CreateList(CardDefinition[] cards)
    {
        List<CardDefinitionQuantity> cardList = new List<CardDefinitionQuantity>();
        for (int i = 0; i < cards.Length; i++)
        {
            bool found = false;
            for (int j = 0; j < cardList.Count; j++)
            {
                // Matching is by display Name, so [A, B, A] gives (2) A and (1) B, and two
                // separate assets that share a Name are counted as one.
                if (cardList[j].Card.Name == cards[i].Name)
                {
                    cardList[j].Quantity++;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                CardDefinitionQuantity newCard = new CardDefinitionQuantity();
                newCard.Card = cards[i];
                newCard.Quantity = 1;
                cardList.Add(newCard);
            }
        }
        return cardList;
    }

	public static void MergeListIntoExistingList(List<CardDefinitionQuantity> fromCards, List<CardDefinitionQuantity> toCards)
	{
		for (int i = 0; i < fromCards.Count; i++)
		{
			CardDefinitionQuantity cardToMerge = fromCards[i];

			for (int j = 0; j < toCards.Count; j++)
			{
				CardDefinitionQuantity card = toCards[j];
				// Unlike CreateList, this compares card references rather than names, so separate
				// assets that share a name stay as separate entries.
				if (card.Card == cardToMerge.Card)
				{
					card.Quantity += cardToMerge.Quantity;
					// Setting the local to null marks the entry as merged so it is not appended
					// below.
					cardToMerge = null;
					break;
				}
			}

			if (cardToMerge != null)
			{
				// The entry object itself is added, so later changes to its Quantity appear in
				// both lists.
				toCards.Add(cardToMerge);
			}
		}
	}

	public override string ToString()
	{
		// An entry with no card prints as, for example, "(2) null".
		return string.Format("({0}) {1}", Quantity, (Card != null ? Card.Name : "null"));
	}
}
