/*
 * A pool of card definitions, created as an editor asset, that can report which of its cards the
 * player does not yet own.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName ="Card Set", menuName ="Cards/Card pool")]
public class CardSet : ScriptableObject
{
    public CardDefinition[] CardDefinitions = new CardDefinition[0];

    /// <summary>
    /// Keeps array order and duplicates; an empty result means every card is owned.
    /// </summary>
    public CardDefinition[] GetUnownedCards()
    {
        List<CardDefinition> retVal = new List<CardDefinition>();

        for (int i = 0; i < CardDefinitions.Length; i++)
        {
            if (!CardManager.Instance.IsOwned(CardDefinitions[i]))
            {
                retVal.Add(CardDefinitions[i]);
            }
        }

        return retVal.ToArray();
    }
}
