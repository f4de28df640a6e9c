/*
 * Spawns a card template for m_CardToSpawn and attaches it under this object's transform,
 * destroying existing children first.
 */
using UnityEngine;

public class UICardPlaceholder : MonoBehaviour
{
	public CardDefinition m_CardToSpawn;

	private Transform m_Transform;

	private void Awake()
	{
		m_Transform = base.transform;
	}

	public void CreateCard()
	{
		// Clearing first means repeated calls replace the card rather than add another.
		DestroyCard();
		CardTemplate component = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(m_CardToSpawn, true);
		Generic.ObjectAttach(component.transform, m_Transform);
	}

	public void DestroyCard()
	{
		Generic.DestroyChildren(m_Transform);
	}
}
