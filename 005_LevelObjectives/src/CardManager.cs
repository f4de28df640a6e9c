/*
 * Keeps the player's card collection: it builds the full list of card definitions, loads and saves
 * the owned cards as JSON in a user setting, and manages upgrade progress for trick cards. Awake
 * builds m_AllCards, and every name, store-ID and inventory lookup searches that list. Initialise
 * must run after Awake: it loads the hybrid data server first, because loading the inventory reads
 * level caps and starting cards from it. Currency cards never enter m_EquippedCards; their amounts
 * live in user settings keyed by the card's Name. Changes raise OnCardInventoryChanged or
 * OnCardUpgraded, and most mutators persist only when asked to.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using SelnoRelClient;
using SelnoRelClient.Store.Core;
using SelnoRelClient.User;
using SelnoRelClient.User.Requests;
using SelnoRelClient.User.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class CardManager : SingletonMonoBehaviour<CardManager>
{
	/// <summary>
	/// Name of the card a ticket reward adds to the inventory.
	/// </summary>
	public static readonly string TicketCardName = jf.axu(375761413);

	/// <summary>
	/// Raised at the end of Initialise, after the data server and the player inventory are loaded.
	/// </summary>
	public event Action OnInitialised;

	/// <summary>
	/// Handlers receive the amount added when AddToInventory raises this, but the absolute new
	/// quantity when SetInventoryQty updates an existing entry.
	/// </summary>
	public event CardManager.CardInventoryChanged OnCardInventoryChanged;

	public event CardManager.CardUpgraded OnCardUpgraded;

	public CardManagerDataClient DataClient
	{
		get
		{
			return this.m_DataClient;
		}
	}

	/// <summary>
	/// Null until Initialise has loaded it, or after a failed hybrid load; methods that read level
	/// caps depend on it.
	/// </summary>
	public CardManagerDataServer DataServer
	{
		get
		{
			return this.m_DataServer;
		}
	}

	public CardDefinition SparksCardDefinition
	{
		get
		{
			return this.m_SparksCardDefinition;
		}
	}

	/// <summary>
	/// Outside play mode this returns after base setup, so m_AllCards stays null.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if (!Application.isPlaying)
		{
			return;
		}
		// Plain definitions are copied as they are. Each multi-card template is then cloned once
		// for every definition with CanHavePerk. For example, template "Combo" with perk cards
		// "Flip" and "Spin" yields clones named "Combo Flip" and "Combo Spin".
		this.m_AllCards = new List<CardDefinition>();
		this.m_AllCards.AddRange(from a in this.DataClient.CardDefinitions
		where !a.IsMultiCardTemplate
		select a);
		foreach (CardDefinition cardDefinition in from a in this.DataClient.CardDefinitions
		where a.IsMultiCardTemplate
		select a)
		{
			foreach (CardDefinition multiCardName in (from perk in this.DataClient.CardDefinitions
			where perk.CanHavePerk
			select perk).ToList<CardDefinition>())
			{
				CardDefinition cardDefinition2 = UnityEngine.Object.Instantiate<CardDefinition>(cardDefinition);
				string text = string.Format("{0} {1}", cardDefinition.name, multiCardName.name);
				// Both the Unity object name and Name are set, because saves match on name while
				// GetCardByName matches on Name.
				cardDefinition2.name = text;
				cardDefinition2.Name = text;
				cardDefinition2.MultiCardName = multiCardName;
				this.m_AllCards.Add(cardDefinition2);
			}
		}
		// Resolved by Name; either field is null if no card carries that name.
		this.m_SparksCardDefinition = this.GetCardByName("Token Sparks");
		this.m_SpecialOfferCardDefinition = this.GetCardByName("Currency - Gift Sparks");
	}

	private void Start()
	{
	}

	/// <summary>
	/// Adds newQuantity to each upgradable trick already held, then saves once. Cards at max level
	/// gain nothing, because of how AddToInventory handles them.
	/// </summary>
	private void InitialiseAllTricks(int newQuantity)
	{
		foreach (TrickCardDefinition card in this.GetInventoryUpgradableTrickCards())
		{
			this.AddToInventory(card, false, newQuantity);
		}
		this.SaveInventory();
	}

	/// <summary>
	/// Grants one of each starting card that IsOwned reports as not owned, then saves only if
	/// something was added. IsOwned can also count a store purchase as ownership.
	/// </summary>
	private void CheckForNewInventoryCards()
	{
		bool flag = false;
		for (int i = 0; i < this.DataClient.InitialInventoryCards.Length; i++)
		{
			CardSet cardSet = this.DataClient.InitialInventoryCards[i];
			for (int j = 0; j < cardSet.CardDefinitions.Length; j++)
			{
				if (!this.IsOwned(cardSet.CardDefinitions[j]))
				{
					this.AddToInventory(cardSet.CardDefinitions[j], false, 1);
					flag = true;
				}
			}
		}
		if (flag)
		{
			this.SaveInventory();
		}
	}

	/// <summary>
	/// Order matters here: LoadPlayerInventory reads DataServer. Subscribing afterwards reloads the
	/// data server whenever hybrid assets are reloaded, but the inventory is not reloaded then.
	/// </summary>
	public void Initialise()
	{
		this.InitialiseHybridAssets();
		this.LoadPlayerInventory();
		SingletonMonoBehaviour<HybridAssetMgr>.Instance.OnHyrbidAssetsWereLoaded += this.InitialiseHybridAssets;
		if (this.OnInitialised != null)
		{
			this.OnInitialised();
		}
	}

	/// <summary>
	/// Replaces m_DataServer on each call. On failure it is left null and only an error is logged.
	/// </summary>
	private void InitialiseHybridAssets()
	{
		this.m_DataServer = (CardManagerDataServer)SingletonMonoBehaviour<HybridAssetMgr>.Instance.HybridResourceAdaptor.Load(this.m_DataServerPath, typeof(CardManagerDataServer));
		if (this.m_DataServer == null)
		{
			Debug.LogError("Failed to find CardManager data server prefab at hybrid res path: " + this.m_DataServerPath);
			return;
		}
		Debug.Log("Loaded hybrid res asset for CardManager data server");
	}

	/// <summary>
	/// Rebuilds m_EquippedCards from the saved JSON. Entries are matched to m_AllCards by Unity
	/// object name, and entries naming unknown or empty definitions are dropped. Upgrade levels
	/// above the rarity cap are clamped.
	/// </summary>
	public void LoadPlayerInventory()
	{
		this.m_EquippedCards = new List<CardManager.CardInventory>();
		this.m_UnloadedInventory = null;
		CardManager.InventoryWrapper saveableEquipped = null;
		string value = string.Empty;
		// setting is false when no save exists yet; that marks a first run.
		bool setting = SingletonMonoBehaviour<User>.Instance.GetSetting("CM_Inventory_ListOfSaveableInventory", out value);
		try
		{
			if (setting)
			{
				saveableEquipped = JsonUtility.FromJson<CardManager.InventoryWrapper>(value);
			}
			if (saveableEquipped != null && saveableEquipped.Data != null)
			{
				for (int i = 0; i < saveableEquipped.Data.Length; i++)
				{
					// The lambda runs inside FirstOrDefault before i advances, so it reads the
					// current entry.
					CardDefinition cardDefinition = this.m_AllCards.FirstOrDefault((CardDefinition a) => a.name == saveableEquipped.Data[i].Definition);
					if (!string.IsNullOrEmpty(saveableEquipped.Data[i].Definition) && cardDefinition != null)
					{
						CardManager.CardInventory cardInventory = new CardManager.CardInventory
						{
							Definition = cardDefinition,
							Quantity = saveableEquipped.Data[i].Quantity,
							UpgradeLevel = saveableEquipped.Data[i].UpgradeLevel,
							UpgradeQuantity = saveableEquipped.Data[i].UpgradeQuantity
						};
						if (CardManager.IsUpgradable(cardDefinition))
						{
							TrickCardDefinition trickCardDefinition = (TrickCardDefinition)cardDefinition;
							int maxCardLevel = this.DataServer.GetMaxCardLevel(trickCardDefinition.TrickRarity);
							if (cardInventory.UpgradeLevel > maxCardLevel)
							{
								cardInventory.UpgradeLevel = maxCardLevel;
								Debug.LogError("Save data indicates card at higher level than is allowed: " + cardInventory.Definition.name);
							}
						}
						this.m_EquippedCards.Add(cardInventory);
					}
				}
			}
			// Runs on every load, so starting cards added later to the client data still reach
			// existing players.
			this.CheckForNewInventoryCards();
			// First run only: grants the data server's starting inventory, logging any names that
			// don't resolve, and saves if anything was granted.
			if (!setting)
			{
				bool flag = false;
				for (int j = 0; j < this.DataServer.InitialInventory.Length; j++)
				{
					CardManagerDataServer.Inventory inventory = this.DataServer.InitialInventory[j];
					CardDefinition cardByName = this.GetCardByName(inventory.CardName);
					if (cardByName)
					{
						this.AddToInventory(cardByName, false, inventory.Quantity);
						flag = true;
					}
					else
					{
						Debug.LogError("Could not find card definition named: " + inventory.CardName);
					}
				}
				if (flag)
				{
					this.SaveInventory();
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Error loading player CardManager inventory");
			Debug.LogException(ex);
			// Saved entries the load did not reach are kept and written back by SaveInventory.
			this.m_UnloadedInventory = saveableEquipped;
		}
	}

	/// <summary>
	/// Returns null for any non-currency card. Currency amounts are stored as user settings under
	/// the card's Name.
	/// </summary>
	public string GetCurrencyPrefsKey(CardDefinition definition)
	{
		if (definition.Category != CardDefinition.CardCategory.Currency)
		{
			return null;
		}
		return definition.Name;
	}

	/// <summary>
	/// Card packs are refused, and no event is raised for them. Currency goes to the user setting
	/// whether or not saveQty is set. Other cards either create a new entry with Quantity and
	/// UpgradeQuantity both set to qty, or add to an existing one.
	/// </summary>
	public void AddToInventory(CardDefinition cardDefinition, bool saveQty, int qty = 1)
	{
		if (cardDefinition.Category == CardDefinition.CardCategory.CardPack)
		{
			Debug.LogError("Cannot add card packs directly. Use AddToTmpInventory method.");
			return;
		}
		if (cardDefinition.Category == CardDefinition.CardCategory.Currency)
		{
			Debug.Log(string.Concat(new object[]
			{
				"Add ",
				cardDefinition.Name,
				" Qty: ",
				qty
			}));
			SingletonMonoBehaviour<User>.Instance.IncrementSetting(this.GetCurrencyPrefsKey(cardDefinition), qty);
		}
		else
		{
			bool flag = false;
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				CardManager.CardInventory cardInventory = this.m_EquippedCards[i];
				if (cardInventory.Definition == cardDefinition)
				{
					// An existing entry gains qty only if it is an upgradable trick below its
					// rarity's max level; otherwise its counts stay unchanged. The change event
					// still fires with qty.
					if (CardManager.IsUpgradable(cardDefinition))
					{
						TrickCardDefinition trickCardDefinition = (TrickCardDefinition)cardDefinition;
						int maxCardLevel = this.DataServer.GetMaxCardLevel(trickCardDefinition.TrickRarity);
						if (cardInventory.UpgradeLevel < maxCardLevel)
						{
							this.m_EquippedCards[i].UpgradeQuantity += qty;
							this.m_EquippedCards[i].Quantity += qty;
						}
					}
					flag = true;
				}
			}
			if (!flag)
			{
				this.m_EquippedCards.Add(new CardManager.CardInventory
				{
					Quantity = qty,
					Definition = cardDefinition,
					UpgradeQuantity = qty
				});
			}
			if (saveQty)
			{
				this.SaveInventory();
			}
		}
		if (this.OnCardInventoryChanged != null)
		{
			this.OnCardInventoryChanged(cardDefinition, qty);
		}
	}

	/// <summary>
	/// Overwrites Quantity only; UpgradeQuantity keeps its value. The loop keeps going after a
	/// match, so a save and an event occur per matching entry.
	/// </summary>
	public void SetInventoryQty(CardDefinition cardDefinition, bool saveQty, int newQty)
	{
		bool found = false;
		for (int i = 0; i < this.m_EquippedCards.Count; i++)
		{
			if (this.m_EquippedCards[i].Definition == cardDefinition)
			{
				found = true;
				this.m_EquippedCards[i].Quantity = newQty;
				if (saveQty)
				{
					this.SaveInventory();
				}
				if (this.OnCardInventoryChanged != null)
				{
					this.OnCardInventoryChanged(cardDefinition, newQty);
				}
			}
		}
		if (found)
		{
			return;
		}
		// With no entry present, currency is set outright. Any other card goes through
		// AddToInventory, which creates an entry with Quantity and UpgradeQuantity both set to
		// newQty.
		if (cardDefinition.Category == CardDefinition.CardCategory.Currency)
		{
			Debug.Log(string.Concat(new object[]
			{
				"Set ",
				cardDefinition.Name,
				" Qty: ",
				newQty
			}));
			SingletonMonoBehaviour<User>.Instance.SetSetting(this.GetCurrencyPrefsKey(cardDefinition), newQty);
		}
		else
		{
			this.AddToInventory(cardDefinition, saveQty, newQty);
		}
	}

	/// <summary>
	/// Writes every entry, keyed by the definition's Unity object name, to the same setting
	/// LoadPlayerInventory reads.
	/// </summary>
	public void SaveInventory()
	{
		// JsonUtility cannot serialise a top-level array, which is why the entries are wrapped in
		// InventoryWrapper.
		CardManager.InventoryWrapper value = new CardManager.InventoryWrapper
		{
			Data = (from a in this.m_EquippedCards
			select new CardManager.SaveableInventory
			{
				Definition = a.Definition.name,
				Quantity = a.Quantity,
				UpgradeLevel = a.UpgradeLevel,
				UpgradeQuantity = a.UpgradeQuantity
			}).ToArray<CardManager.SaveableInventory>()
		};
		// After a failed load, saved entries not present in memory are appended. For example,
		// memory holding "A" and an unloaded save holding "A" and "B" writes the in-memory "A"
		// plus the saved "B".
		if (this.m_UnloadedInventory != null && this.m_UnloadedInventory.Data != null)
		{
			CardManager.SaveableInventory[] loaded = value.Data;
			value.Data = loaded.Concat(from s in this.m_UnloadedInventory.Data
			where s != null && !loaded.Any((CardManager.SaveableInventory a) => a.Definition == s.Definition)
			select s).ToArray<CardManager.SaveableInventory>();
		}
		string json = JsonUtility.ToJson(value);
		SingletonMonoBehaviour<User>.Instance.SetSetting("CM_Inventory_ListOfSaveableInventory", json);
	}

	/// <summary>
	/// Rank 3 gives "Trick_Grade_3".
	/// </summary>
	public string GetTrophyCardNameByRank(int trophyRank)
	{
		return string.Format("Trick_Grade_{0}", trophyRank);
	}

	public string GetTrophyCardNameByRank(GameLeaderboards.eTrophyRank trophyRank)
	{
		return string.Format("Trick_Grade_{0}", (int)trophyRank);
	}

	/// <summary>
	/// Case-sensitive exact match on Name. The first match wins, and null or empty input returns
	/// null.
	/// </summary>
	public CardDefinition GetCardByName(string cardName)
	{
		if (string.IsNullOrEmpty(cardName))
		{
			return null;
		}
		for (int i = 0; i < this.m_AllCards.Count; i++)
		{
			if (this.m_AllCards[i].Name.Equals(cardName))
			{
				return this.m_AllCards[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as GetCardByName, but on CardText.
	/// </summary>
	public CardDefinition GetCardByTextKey(string cardTextKey)
	{
		if (string.IsNullOrEmpty(cardTextKey))
		{
			return null;
		}
		for (int i = 0; i < this.m_AllCards.Count; i++)
		{
			if (this.m_AllCards[i].CardText.Equals(cardTextKey))
			{
				return this.m_AllCards[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when the definition or its TemplatePrefab is null. Otherwise the caller owns
	/// the new instance.
	/// </summary>
	public CardTemplate InstantiateCardTemplate(CardDefinition cardDefinition, bool showWithFrontView)
	{
		CardTemplate cardTemplate = null;
		if (cardDefinition != null)
		{
			if (cardDefinition.TemplatePrefab == null)
			{
				Debug.LogError("Cannot instantiate template because TemplatePrefab is null: " + cardDefinition.name, cardDefinition);
			}
			else
			{
				cardTemplate = UnityEngine.Object.Instantiate<CardTemplate>(cardDefinition.TemplatePrefab);
				cardTemplate.SetDefinition(cardDefinition, showWithFrontView);
			}
		}
		return cardTemplate;
	}

	internal CardDefinition[] GetAllCards()
	{
		return this.m_AllCards.ToArray();
	}

	internal CardDefinition[] GetAllCardsInCategory(CardDefinition.CardCategory category)
	{
		return (from a in this.m_AllCards
		where a.Category == category
		select a).ToArray<CardDefinition>();
	}

	/// <summary>
	/// With m_ShowAllCards set, every definition in the category counts as held; otherwise only
	/// inventory entries do. Currency kept in settings is never listed from the inventory.
	/// </summary>
	public CardDefinition[] GetAllInventoryCardsInCategory(CardDefinition.CardCategory category)
	{
		List<CardDefinition> list = new List<CardDefinition>();
		if (this.m_ShowAllCards)
		{
			for (int i = 0; i < this.m_AllCards.Count; i++)
			{
				if (this.m_AllCards[i].Category == category)
				{
					list.Add(this.m_AllCards[i]);
				}
			}
		}
		else
		{
			for (int j = 0; j < this.m_EquippedCards.Count; j++)
			{
				if (this.m_EquippedCards[j].Definition.Category == category)
				{
					list.Add(this.m_EquippedCards[j].Definition);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Reads DataClient.CardDefinitions, not m_AllCards, so the per-perk copies made in Awake are
	/// not included.
	/// </summary>
	public TrickCardDefinition[] GetAllTrickCards()
	{
		return (from a in this.DataClient.CardDefinitions
		where a is TrickCardDefinition
		select a).Cast<TrickCardDefinition>().ToArray<TrickCardDefinition>();
	}

	public TrickCardDefinition[] GetInventoryTrickCards()
	{
		List<TrickCardDefinition> list = new List<TrickCardDefinition>();
		if (this.m_EquippedCards != null)
		{
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				TrickCardDefinition trickCardDefinition = this.m_EquippedCards[i].Definition as TrickCardDefinition;
				if (trickCardDefinition)
				{
					list.Add(trickCardDefinition);
				}
			}
		}
		return list.ToArray();
	}

	public TrickCardDefinition[] GetInventoryUpgradableTrickCards()
	{
		List<TrickCardDefinition> list = new List<TrickCardDefinition>();
		if (this.m_EquippedCards != null)
		{
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				TrickCardDefinition trickCardDefinition = this.m_EquippedCards[i].Definition as TrickCardDefinition;
				if (trickCardDefinition && CardManager.IsUpgradable(this.m_EquippedCards[i].Definition))
				{
					list.Add(trickCardDefinition);
				}
			}
		}
		return list.ToArray();
	}

	public bool HasAtLeastOneCardOfType(CardDefinition.CardCategory category)
	{
		if (this.m_ShowAllCards)
		{
			return true;
		}
		for (int i = 0; i < this.m_EquippedCards.Count; i++)
		{
			if (this.m_EquippedCards[i].Definition.Category == category)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The Unity object conversion makes null or destroyed definitions, and non-trick cards, count
	/// as not upgradable.
	/// </summary>
	public static bool IsUpgradable(CardDefinition a)
	{
		TrickCardDefinition trickCardDefinition = a as TrickCardDefinition;
		return trickCardDefinition && trickCardDefinition.Upgradable;
	}

	/// <summary>
	/// Scans every Trick-category definition. Cards not in the inventory count as not pending.
	/// </summary>
	public int CountTrickUpgradesPending()
	{
		CardDefinition[] allCardsInCategory = this.GetAllCardsInCategory(CardDefinition.CardCategory.Trick);
		int num = 0;
		for (int i = 0; i < allCardsInCategory.Length; i++)
		{
			if (this.IsUpgradePending(allCardsInCategory[i]))
			{
				num++;
			}
		}
		return num;
	}

	public bool HasTrickUpgradesPending()
	{
		return this.CountTrickUpgradesPending() > 0;
	}

	/// <summary>
	/// Draws from the cards unlocked up to the player's current XP level, using DataClient's
	/// default generator when none is given. When adding, each generated card adds one unit, and
	/// the inventory is saved once at the end.
	/// </summary>
	public CardDefinition[] GetNextCardPack(int cardPackPoints, bool addToInventory, CardPackGeneratorBase generator = null)
	{
		CardDefinition[] cardsUnlockedUptoXPLevel = this.DataClient.GetCardsUnlockedUptoXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
		if (generator == null)
		{
			generator = this.DataClient.DefaultCardPackGenerator;
		}
		CardDefinition[] array = generator.GeneratePack(cardsUnlockedUptoXPLevel, new CardPackRewardPackageBase(), cardPackPoints).ToArray();
		if (addToInventory)
		{
			bool flag = false;
			for (int i = 0; i < array.Length; i++)
			{
				this.AddToInventory(array[i], false, 1);
				flag = true;
			}
			if (flag)
			{
				this.SaveInventory();
			}
		}
		return array;
	}

	public CardDefinition[] GetCardsUnlockedUptoXPLevel(int xpLevel)
	{
		return this.DataClient.GetCardsUnlockedUptoXPLevel(xpLevel);
	}

	/// <summary>
	/// Returns the minimum level of the first XP pool that lists the pack, or 0 if no pool lists
	/// it.
	/// </summary>
	public int FindCardPackMinimumXPLevel(CardDefinition storePack)
	{
		for (int i = 0; i < this.DataClient.XPCardPools.Length; i++)
		{
			if (this.DataClient.XPCardPools[i].CardPool.CardDefinitions.Contains(storePack))
			{
				return this.DataClient.XPCardPools[i].MinimumXPLevel;
			}
		}
		return 0;
	}

	public CardDefinition FindCardByStoreItemId(int id)
	{
		for (int i = 0; i < this.m_AllCards.Count; i++)
		{
			if (this.m_AllCards[i].StoreID == id)
			{
				return this.m_AllCards[i];
			}
		}
		return null;
	}

	/// <summary>
	/// m_ShowAllCards makes everything owned. An inventory entry decides by its own IsOwned. Cards
	/// with no entry are owned only if their store item exists and the user has purchased it.
	/// </summary>
	public bool IsOwned(CardDefinition card)
	{
		bool result = true;
		if (this.m_ShowAllCards)
		{
			return true;
		}
		if (this.m_EquippedCards != null)
		{
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				if (this.m_EquippedCards[i].Definition == card)
				{
					return this.m_EquippedCards[i].IsOwned();
				}
			}
		}
		StoreItem storeItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(card.StoreID);
		return storeItem != null && SingletonMonoBehaviour<User>.Instance.CheckPurchase(storeItem.ItemId) == result;
	}

	/// <summary>
	/// Pending means held, below the rarity cap, and with enough progress cards. For example, at
	/// level 2 with a target of 10 for that level, an UpgradeQuantity of 12 is pending.
	/// </summary>
	public bool IsUpgradePending(CardDefinition card)
	{
		if (!CardManager.IsUpgradable(card))
		{
			return false;
		}
		TrickCardDefinition trickCardDefinition = (TrickCardDefinition)card;
		CardManager.CardInventory cardInventory = this.GetEquippedCardInventory(card);
		if (cardInventory != null)
		{
			int maxCardLevel = this.DataServer.GetMaxCardLevel(trickCardDefinition.TrickRarity);
			if (cardInventory.UpgradeLevel >= maxCardLevel)
			{
				return false;
			}
			CardManager.CardLevelInfo cardLevel = this.GetCardLevelInfo(trickCardDefinition.TrickRarity, cardInventory.UpgradeLevel);
			return cardInventory.UpgradeQuantity >= cardLevel.NextUpgradeTargetCards;
		}
		return false;
	}

	/// <summary>
	/// A card not in the inventory counts as fully upgraded only when it is not upgradable at all.
	/// </summary>
	public bool IsFullyUpgraded(TrickCardDefinition card)
	{
		CardManager.CardInventory cardInventory = this.GetEquippedCardInventory(card);
		if (cardInventory != null)
		{
			return cardInventory.UpgradeLevel >= this.DataServer.GetMaxCardLevel(card.TrickRarity);
		}
		return !CardManager.IsUpgradable(card);
	}

	/// <summary>
	/// Throws on a null card, so every public caller of this throws too. It returns the live entry,
	/// so callers change inventory in place.
	/// </summary>
	private CardManager.CardInventory GetEquippedCardInventory(CardDefinition card)
	{
		if (card == null)
		{
			throw new Exception("Card cannot be null!");
		}
		if (this.m_EquippedCards != null)
		{
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				if (this.m_EquippedCards[i].Definition == card)
				{
					return this.m_EquippedCards[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Spends the cost of the current level before the level rises. For example, level 1 with a
	/// target of 10 and 14 progress cards becomes level 2 with 4. Quantity is untouched. XP is
	/// awarded even when saveInventory is false.
	/// </summary>
	public void UpgradeCard(TrickCardDefinition card, bool saveInventory = true)
	{
		CardManager.CardInventory equippedCardInventory = this.GetEquippedCardInventory(card);
		if (equippedCardInventory != null)
		{
			if (equippedCardInventory.UpgradeLevel >= this.DataServer.GetMaxCardLevel(card.TrickRarity))
			{
				Debug.LogError(string.Concat(new object[]
				{
					"Unable to upgrade player's card because it's already at the highest level. Current Level: ",
					equippedCardInventory.UpgradeLevel,
					". Card: ",
					card.name
				}));
				return;
			}
			CardManager.CardLevelInfo cardLevel = this.DataServer.GetCardLevel(card.TrickRarity, equippedCardInventory.UpgradeLevel);
			equippedCardInventory.UpgradeLevel++;
			equippedCardInventory.UpgradeQuantity -= cardLevel.NextUpgradeTargetCards;
			// A shortfall is clamped to 0 instead of being refused, so the level still rises.
			if (equippedCardInventory.UpgradeQuantity < 0)
			{
				equippedCardInventory.UpgradeQuantity = 0;
				Debug.LogError("Upgrade quantity went into negative. Setting to 0. Card: " + card.name + ". In future it should be impossible for the player to upgrade if they don't have enough cards.");
			}
			if (saveInventory)
			{
				this.SaveInventory();
			}
			SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.IncrementXPPoints((int)cardLevel.XPPointsGiven);
			if (this.OnCardUpgraded != null)
			{
				this.OnCardUpgraded(card);
				return;
			}
		}
		else
		{
			Debug.LogError("Unable to upgrade player's card. Card is not in their inventory.");
		}
	}

	public CardManager.CardLevelInfo GetCardLevelInfo(eTrickRarity rarity, int upgradeLevel)
	{
		return this.DataServer.GetCardLevel(rarity, upgradeLevel);
	}

	public int GetMaxUpgradeLevel(TrickCardDefinition card)
	{
		return this.DataServer.GetMaxCardLevel(card.TrickRarity);
	}

	/// <summary>
	/// Levels above the cap are clamped to it. The first KudosInfo entry with the matching rarity
	/// answers. The result is null when no entry matches or when the level falls outside that
	/// entry's UpgradeLevels.
	/// </summary>
	public CardManager.KudosUpgradeInfo? GetKudosUpgradeInfo(eTrickRarity rarity, int upgradeLevel)
	{
		int maxCardLevel = this.DataServer.GetMaxCardLevel(rarity);
		if (upgradeLevel > maxCardLevel)
		{
			upgradeLevel = maxCardLevel;
		}
		for (int i = 0; i < this.DataServer.KudosInfo.Length; i++)
		{
			if (this.DataServer.KudosInfo[i].Rarity == rarity)
			{
				return this.DataServer.KudosInfo[i].GetUpgradeInfo(upgradeLevel);
			}
		}
		return null;
	}

	/// <summary>
	/// Refused, returning false, when the card is not in the inventory or the level is outside 0
	/// to the rarity's maximum. Otherwise the level is saved and OnCardUpgraded fires.
	/// </summary>
	public bool TrySetCardInventoryUpgradeLevel(TrickCardDefinition card, int upgradeLevel)
	{
		// Only UpgradeLevel changes; Quantity and UpgradeQuantity keep their values.
		CardManager.CardInventory equippedCardInventory = this.GetEquippedCardInventory(card);
		if (equippedCardInventory == null || upgradeLevel < 0 || upgradeLevel > this.GetMaxUpgradeLevel(card))
		{
			return false;
		}
		equippedCardInventory.UpgradeLevel = upgradeLevel;
		this.SaveInventory();
		if (this.OnCardUpgraded != null)
		{
			this.OnCardUpgraded(card);
		}
		return true;
	}

	/// <summary>
	/// 0 for cards not held; a null card throws through GetEquippedCardInventory.
	/// </summary>
	public int InventoryUpgradeLevel(CardDefinition card)
	{
		CardManager.CardInventory equippedCardInventory = this.GetEquippedCardInventory(card);
		if (equippedCardInventory != null)
		{
			return equippedCardInventory.UpgradeLevel;
		}
		return 0;
	}

	/// <summary>
	/// Counts inventory entries, or all definitions when m_ShowAllCards is set. Currencies held in
	/// settings are not counted.
	/// </summary>
	public int InventoryCount(CardDefinition.CardCategory category)
	{
		if (this.m_ShowAllCards)
		{
			return (from a in this.m_AllCards
			where a.Category == category
			select a).Count<CardDefinition>();
		}
		return (from a in this.m_EquippedCards
		where a.Definition.Category == category
		select a).Count<CardManager.CardInventory>();
	}

	public int UpgradeQuantity(CardDefinition card)
	{
		if (this.m_EquippedCards != null)
		{
			for (int i = 0; i < this.m_EquippedCards.Count; i++)
			{
				if (this.m_EquippedCards[i].Definition == card)
				{
					return this.m_EquippedCards[i].UpgradeQuantity;
				}
			}
		}
		return 0;
	}

	public int InventoryCount()
	{
		if (this.m_ShowAllCards)
		{
			return this.m_AllCards.Count;
		}
		return this.m_EquippedCards.Count;
	}

	public void AddToForcedSparksGiftQueue(int qty, int shoutBonusQty)
	{
		throw new UnityException("This is not used any more. We now use an ItemCreditor pool");
	}

	/// <summary>
	/// Compares the card's store item name with the outfit slot: "socket_hipL" for boards and
	/// "character" for characters. Any other category returns false.
	/// </summary>
	public bool IsPlayerWearing(CardDefinition card)
	{
		CardDefinition.CardCategory category = card.Category;
		switch (category)
		{
		case CardDefinition.CardCategory.Board:
		{
			StoreItem storeItem = StoreManager.instance.StoreFrontCollection.GetStoreItem(card.StoreID);
			if (SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit["socket_hipL"].Equals(storeItem.Name))
			{
				return true;
			}
			break;
		}
		case CardDefinition.CardCategory.Character:
		{
			StoreItem storeItem2 = StoreManager.instance.StoreFrontCollection.GetStoreItem(card.StoreID);
			if (SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit["character"].Equals(storeItem2.Name))
			{
				return true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Client-side card data, assigned in the inspector; Awake reads it before Initialise runs.
	/// </summary>
	[SerializeField]
	private CardManagerDataClient m_DataClient;

	/// <summary>
	/// Hybrid resource path that InitialiseHybridAssets loads the data server from.
	/// </summary>
	[SerializeField]
	[HybridAssetPath(null, false, null, HybridAssetPath.ShowMode.BothThemes)]
	private string m_DataServerPath;

	private CardManagerDataServer m_DataServer;

	/// <summary>
	/// The player's held cards other than currency, one entry per definition as AddToInventory
	/// keeps it.
	/// </summary>
	private List<CardManager.CardInventory> m_EquippedCards = new List<CardManager.CardInventory>();

	/// <summary>
	/// Set only when a load throws; it holds the parsed save so SaveInventory can keep the entries
	/// that were not reached.
	/// </summary>
	private CardManager.InventoryWrapper m_UnloadedInventory;

	private CardDefinition m_SparksCardDefinition;

	private CardDefinition m_SpecialOfferCardDefinition;

	/// <summary>
	/// When true, ownership and inventory queries treat every definition as held.
	/// </summary>
	private ObscuredBool m_ShowAllCards = false;

	/// <summary>
	/// Built in Awake, and null before that or outside play mode.
	/// </summary>
	private List<CardDefinition> m_AllCards;

	/// <summary>
	/// Quantity counts every card received. UpgradeQuantity is progress toward the next level, and
	/// UpgradeCard spends it.
	/// </summary>
	public class CardInventory
	{
		public bool IsOwned()
		{
			// A card stays owned at quantity 0 once it has been upgraded at least once.
			return this.Quantity > 0 || this.UpgradeLevel > 0;
		}

		public CardDefinition Definition;

		public int Quantity;

		public int UpgradeLevel;

		public int UpgradeQuantity;
	}

	[Serializable]
	public class EquippedCard
	{
		public CardDefinition Definition;

		public int RunCount;
	}

	[Serializable]
	public class InventoryWrapper
	{
		public CardManager.SaveableInventory[] Data = new CardManager.SaveableInventory[0];
	}

	public delegate void CardInventoryChanged(CardDefinition card, int newQty);

	/// <summary>
	/// Per-rarity, per-level data read from the data server. The Next fields give what reaching the
	/// following level costs and awards.
	/// </summary>
	[Serializable]
	public struct CardLevelInfo
	{
		[FormerlySerializedAs("m_XPPointsCommon")]
		[Tooltip("Score Multiplier")]
		public float PointsMultiplier;

		[SerializeField]
		[Header("Upgrade To Next Level")]
		[FormerlySerializedAs("m_XPPointsCommon")]
		public ObscuredInt XPPointsGiven;

		[FormerlySerializedAs("TargetCards")]
		public int NextUpgradeTargetCards;

		[CardStore]
		[FormerlySerializedAs("CostStoreId")]
		public int NextUpgradeCostStoreId;
	}

	public delegate void CardUpgraded(CardDefinition card);

	[Serializable]
	public struct KudosInfo
	{
		/// <summary>
		/// Returns null when no levels are set or the index is out of range; otherwise returns that
		/// level's entry.
		/// </summary>
		public CardManager.KudosUpgradeInfo? GetUpgradeInfo(int upgradeLevel)
		{
			if (this.UpgradeLevels == null)
			{
				return null;
			}
			if (upgradeLevel < 0 || upgradeLevel >= this.UpgradeLevels.Length)
			{
				return null;
			}
			return new CardManager.KudosUpgradeInfo?(this.UpgradeLevels[upgradeLevel]);
		}

		public eTrickRarity Rarity;

		public CardManager.KudosUpgradeInfo[] UpgradeLevels;
	}

	/// <summary>
	/// Flat save form of CardInventory. Definition holds the card's Unity object name so the load
	/// can resolve it against m_AllCards.
	/// </summary>
	[Serializable]
	public class SaveableInventory
	{
		public string Definition;

		public int Quantity;

		public int UpgradeLevel;

		public int UpgradeQuantity;
	}

	[Serializable]
	public struct KudosUpgradeInfo
	{
		[FormerlySerializedAs("ImmediateKudos")]
		public float AerialSignatureKudos;

		[FormerlySerializedAs("KudosPerMetre")]
		public float GrindSignatureKudos;

		public float KudosPerSecond;
	}
}
