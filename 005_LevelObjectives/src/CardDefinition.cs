/*
 * A ScriptableObject asset that describes one card: display text, sprites and their transforms,
 * the template prefab, a perk link and a store ID. The store ID drives rewards:
 * GrantPurchaseReward buys the item through User for any card that is not a Reward, while
 * ApplyReward acts only on Reward cards and credits gems when the first reward package is a gem
 * package. RunValidation throws when no template prefab is set.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MyCardDefinition.asset", menuName = "Cards/Card Definition")]
public class CardDefinition : ScriptableObject, ValidationUtility.IValidatable
{
	[Serializable]
	public class Transform
	{
		public Vector3 Position;
		public Vector3 Rotation;
		public Vector3 Scale = Vector3.one;
	}

	public enum CardCategory
	{
		Board, Character, Trick, Perk, Reward, Currency, CardPack,
	}

	[HideInInspector]
	[Header("Details")]
	public string Name;

	[Header("Multi Card")]
	[FormerlySerializedAs("MultiCard")]
	public bool IsMultiCardTemplate;
	[NonSerialized][HideInInspector]
	public CardDefinition MultiCardName;
	public CardCategory MultiCardType;

	public CardCategory Category;
	public bool Hidden;

	[Header("Layout")]
	public CardTemplate TemplatePrefab;

	[UILocalisation]
	[Header("Text")]
	public string CardText;
	[UILocalisation]
	public string CardDescription;
	[SerializeField]
	public Transform TextTranform;

	[Header("Sprite/Mesh")]
	[SerializeField]
	public string ForegroundSprite;
	[SerializeField]
	public string BackgroundSprite;

	[Obsolete]
	public string CardSprite;
	[SerializeField]
	public Transform SpriteTransform;
	[SerializeField]
	public Transform ProgressBarTransform;
	public string FeatureSprite;
	[SerializeField]
	public Transform FeatureSpriteTranform;

	[Header("Connections")]
	public PerkBase Perk;

	public bool Equippable = true;
	public bool CanHavePerk = true;

	[Header("Store Reference")]
	[CardStoreAttribute]
	public int StoreID = -1;

	public override string ToString()
	{
		// Shows both the asset name and the display name, for example "(BoardA: Fast Board)".
		return string.Format("({0}: {1})", this.name, this.Name);
	}

	internal void GrantPurchaseReward()
	{
		if(Category != CardCategory.Reward)
		{
			SingletonMonoBehaviour<User>.Instance.Purchase(StoreID);
		}
	}

	/// <summary>
	/// Only the first reward package of the store item is checked, and only a gem package adds
	/// count gems. Other package types are ignored, and a missing store item is logged as an error.
	/// </summary>
	public void ApplyReward(int count)
	{
		if(Category != CardCategory.Reward)
		{
			return;
		}

		// Get the item from the store
		SelnoRelClient.Store.Core.StoreItem item = StoreManager.instance.StoreFrontCollection.GetStoreItem(StoreID);
		if (item != null)
		{
			SelnoRelClient.Store.Core.StoreRewardPackage package = item.Rewards[0];
			if (package is SelnoRelClient.MiderelTrollRace2.StoreItems.GemRewardPackage)
			{
				SingletonMonoBehaviour<User>.Instance.IncrementSetting("gems", count);
			}
		}
		else
		{
			Debug.LogError("Failed to find a store item for ID " + StoreID, this);
		}
	}

	public void RunValidation()
	{
		if (TemplatePrefab == null)
		{
			throw new ValidationException("Template Prefab is not set.", this, null);
		}
	}	
}
