using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Earns the passive kudos of the trick cards in the loadout: each card's kudos per second for
/// every second the player is running in a level. Fetching banks the whole kudos earned since the
/// last fetch into the player's inventory.
/// </summary>
public class KudosManager : SingletonMonoBehaviour<KudosManager>
{
    private float m_SessionKudos;

    void Update()
    {
        if ( !( SingletonMonoBehaviour<GameController>.Instance.GetTopGameState() is GameStates.PlayLevelState ) ||
             !SingletonMonoBehaviour<PlayerController>.Instance.GameRunning )
        {
            return;
        }

        List<TrickCardDefinition> cards = SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.ToList();
        for ( int i = 0; i < cards.Count; i++ )
        {
            if ( cards[i] != null )
            {
                m_SessionKudos += cards[i].GetKudosPerSecond() * Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Whole kudos earned since the last fetch, added to the inventory; the fraction carries over.
    /// </summary>
    public long FetchSessionBankedKudos()
    {
        int kudos = Mathf.FloorToInt( m_SessionKudos );
        m_SessionKudos -= kudos;

        if ( kudos > 0 )
        {
            CardDefinition kudosCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName( Constants.kCurrencyKey_Kudos );
            SingletonMonoBehaviour<CardManager>.Instance.AddToInventory( kudosCard, true, kudos );
        }

        return kudos;
    }
}
