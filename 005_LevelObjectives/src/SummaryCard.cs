/// <summary>
/// Fills one summary tile for a card. The new-card label follows the flag, and the quantity label
/// appears only for quantities above zero. A card template is instantiated under the locator and
/// moved onto the locator's layer.
/// </summary>
public class SummaryCard : global::UnityEngine.MonoBehaviour
{
	[global::UnityEngine.SerializeField]
	private global::UILabel m_QuantityLabel;
	[global::UnityEngine.SerializeField]
	private global::UnityEngine.GameObject m_CardLocator;
	[global::UnityEngine.SerializeField]
	private global::UILabel m_NewCardLabel;

	public void Initialise(CardDefinitionQuantity cardQuantity, bool isNewCard)
	{
		this.m_NewCardLabel.gameObject.SetActive(isNewCard);
		if (cardQuantity.Quantity > 0)
		{
			this.m_QuantityLabel.text = global::jf.axu(375775050) + cardQuantity.Quantity;
			this.m_QuantityLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_QuantityLabel.gameObject.SetActive(false);
		}
		CardTemplate cardTemplate = global::SingletonMonoBehaviour<global::CardManager>.Instance.InstantiateCardTemplate(cardQuantity.Card, true);
		global::Generic.ObjectAttach(cardTemplate.transform, this.m_CardLocator.transform);
		global::Generic.ForceLayer(cardTemplate.gameObject, this.m_CardLocator.gameObject.layer);
	}
}
