/*
 * Fills a card detail panel from a card and its quantity. Populate sets the labels, replaces the
 * card model under the locator, then branches on whether the card can be upgraded. Upgradable
 * cards, which are cast to TrickCardDefinition, show level, upgrade progress, a segment sprite, a
 * rarity gem and rarity tints. Other cards hide the progress block and show their category.
 * SetTintColours reads the card Populate stored, so it only works after Populate on a trick card.
 */
using UnityEngine;

public class IndividualCardInfo : MonoBehaviour
{

    [SerializeField]
    UILabel m_CardDescriptionLabel;

    [SerializeField]
    GameObject m_CardLocator;

    [SerializeField]
    UILabel m_CardQuantityLabel;

    [SerializeField]
    UISprite m_ProgressBarBeforeSprite;

    [SerializeField]
    UISprite m_ProgressBarAfterSprite;

    [SerializeField]
    UISprite m_CenterGemSprite;

    [SerializeField]
    UISprite m_SegmentSprite;

    /// <summary>
    /// Widgets recoloured with the rarity's light colour by SetTintColours.
    /// </summary>
    [SerializeField]
    UIWidget[] m_TintableObjects;

    [SerializeField]
    string m_SegmentPrefix = "Card_Upgrade_Bar_";

    [SerializeField]
    string m_CenterGemPrefix = "Card_Upgrader_Gem_";

    [SerializeField]
    UILabel m_ProgressTextLabel;

    /// <summary>
    /// Largest upgrade target that has a matching segment sprite; above it the segment sprite is
    /// hidden.
    /// </summary>
    [SerializeField]
    int m_MaximumSegments = 24;

    [SerializeField]
    UILabel m_LevelTextLabel;

    public void Populate(CardDefinitionQuantity cardDefinitionQuantity, bool newCard)
    {
        m_CurrentCardDefinition = cardDefinitionQuantity.Card;

        // Cleared first so a non-upgradable card shows no level text left over from an earlier
        // card.
        m_LevelTextLabel.text = "";

        m_CardQuantityLabel.text = "x" + cardDefinitionQuantity.Quantity.ToString();

        m_CardDescriptionLabel.text = LocalisationManager.Instance.GetLocalisation(cardDefinitionQuantity.Card.CardText);

        var cardTemplate = CardManager.Instance.InstantiateCardTemplate(cardDefinitionQuantity.Card, true);
        // Old children are destroyed before the new template is attached, so repopulating does not
        // stack models. The template is then moved onto the locator's layer.
        Generic.DestroyChildren(m_CardLocator.transform);
        Generic.ObjectAttach(cardTemplate.transform, m_CardLocator.transform);
        Generic.ForceLayer(cardTemplate.gameObject, m_CardLocator.layer);

        var upgradeLevel = CardManager.Instance.InventoryUpgradeLevel(cardDefinitionQuantity.Card);
        var upgradeQuantity = CardManager.Instance.UpgradeQuantity(cardDefinitionQuantity.Card);
        var cardQuantity = cardDefinitionQuantity.Quantity;
        if (CardManager.IsUpgradable(cardDefinitionQuantity.Card))
        {
            var trickDefinition = (TrickCardDefinition)cardDefinitionQuantity.Card;
            var cardLevelInfo = CardManager.Instance.GetCardLevelInfo(trickDefinition.TrickRarity, upgradeLevel);
            m_ProgressIndicatorRoot.SetActive(true);
            // Upgrade levels are shown counting from 1, so level 0 reads "lvl1".
            m_LevelTextLabel.text = "lvl" + (upgradeLevel + 1).ToString();
            m_ProgressTextLabel.text = string.Format("{0} / {1}", upgradeQuantity, cardLevelInfo.NextUpgradeTargetCards);

            // Fraction of the way to the next upgrade: 3 of 8 cards gives 0.375.
            m_ProgressBarAfterSprite.fillAmount = (1f / cardLevelInfo.NextUpgradeTargetCards) * upgradeQuantity;

            if (cardLevelInfo.NextUpgradeTargetCards <= m_MaximumSegments)
            {
                // The sprite name is the prefix plus the target as two digits, so a target of 8
                // selects "Card_Upgrade_Bar_08".
                UI.Instance.SetSprite(m_SegmentSprite, m_SegmentPrefix + cardLevelInfo.NextUpgradeTargetCards.ToString("00"));
            }
            else
            {
                m_SegmentSprite.gameObject.SetActive(false);
            }
            SetTintColours();


            var tcd = cardDefinitionQuantity.Card as TrickCardDefinition;
            UI.Instance.SetSprite(m_CenterGemSprite, m_CenterGemPrefix + tcd.TrickRarity.ToString());
            m_CardSubtitle.text = LocalisationManager.Instance.GetLocalisation("lc_Rarity_" + tcd.TrickRarity.ToString());


            // The upgrade-available label follows whether an upgrade is pending; the new-type
            // message is always hidden for upgradable cards.
            m_UpgradeAvailableLabel.gameObject.SetActive(CardManager.Instance.IsUpgradePending(cardDefinitionQuantity.Card));
            m_NewTypeMessageLabel.gameObject.SetActive(false);
        }
        else
        {
            m_ProgressIndicatorRoot.SetActive(false);

            // Only the text set here lasts, because the label's visibility is overwritten below
            // from newCard.
            if (cardDefinitionQuantity.Card.Category != CardDefinition.CardCategory.Reward)
            {
                m_NewTypeMessageLabel.gameObject.SetActive(true);
                m_NewTypeMessageLabel.text = string.Format("NEW {0} CARD!", cardDefinitionQuantity.Card.Category.ToString());
            }

            m_CardSubtitle.text = cardDefinitionQuantity.Card.Category.ToString();
            m_NewTypeMessageLabel.gameObject.SetActive(newCard);
        }
    }

    void SetTintColours()
    {
        Color newColour;
        var trickDefinition = m_CurrentCardDefinition as TrickCardDefinition;
        // Rarities outside the five listed fall back to white.
        switch (trickDefinition.TrickRarity)
        {
            case eTrickRarity.Common:
                newColour = RarityColourManager.Instance.CommonColours.LightColour;
                break;
            case eTrickRarity.Uncommon:
                newColour = RarityColourManager.Instance.UncommonColours.LightColour;
                break;
            case eTrickRarity.Rare:
                newColour = RarityColourManager.Instance.RareColours.LightColour;
                break;
            case eTrickRarity.Epic:
                newColour = RarityColourManager.Instance.EpicColours.LightColour;
                break;
            case eTrickRarity.Legendary:
                newColour = RarityColourManager.Instance.LegendaryColours.LightColour;
                break;
            default:
                newColour = Color.white;
                break;
        }

        for (int i = 0; i < m_TintableObjects.Length; i++)
        {
            m_TintableObjects[i].color = newColour;
        }

    }

    [SerializeField]
    UILabel m_CardSubtitle;

    [SerializeField]
    UILabel m_UpgradeAvailableLabel;

    [SerializeField]
    UILabel m_NewTypeMessageLabel;


    [SerializeField]
    GameObject m_ProgressIndicatorRoot;

    CardDefinition m_CurrentCardDefinition;

    [SerializeField]
    UILabel m_NewCardLabel;
}
