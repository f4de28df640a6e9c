/*
 * Shows a one-time popup holding a summary card for a trick card. Whether it was seen is the
 * presence of PREF_KEY in the User settings, so the stored value never matters. The key is written
 * before the card is built, and later calls return at once.
 */
using UnityEngine;

public class NewSignatureCardPopup : UISingletonScreen<NewSignatureCardPopup>
{
    protected override string m_ScreenName { get { return this.name; } }

    [SerializeField]
    private GameObject m_CardParent;

    [SerializeField]
    private GameObject m_SummaryCardPrefab;

    public const string PREF_KEY = "NewSigCard";

    private bool HasSeenWhatsNewPopup()
    {
        var manager = SingletonMonoBehaviour<User>.Instance;
        return manager.HasKey( PREF_KEY );
    }

    private void SetHasSeenWhatsNewPopup(bool seen)
    {
        var manager = SingletonMonoBehaviour<User>.Instance;
        if (!manager.HasKey( PREF_KEY ))
        {
            manager.SetSetting( PREF_KEY, true );
        }
    }

    public void ShowNewSignatureCardPopup( TrickCardDefinition trickCard )
    {
        if (HasSeenWhatsNewPopup())
            return;

        SetHasSeenWhatsNewPopup( true );

        // Clears any earlier card before adding a fresh copy of the prefab.
        Generic.DestroyChildren( m_CardParent );

        var message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( trickCard.CardText );

        var newCard = NGUITools.AddChild(m_CardParent, m_SummaryCardPrefab);
        newCard.SetActive(true);

        var cardDisplay = newCard.GetComponent<SummaryCard>();

        var cardDef = new CardDefinitionQuantity() 
        {
            Card = trickCard,
            Quantity = 0
        };

        cardDisplay.Initialise(cardDef, true);

        ShowMenu();
    }
}
