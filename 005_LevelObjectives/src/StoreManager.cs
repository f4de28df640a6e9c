/// <summary>
/// Runs store purchases on top of StoreManagerBase, charging costs and granting rewards through the
/// CardManager inventory and User settings. A purchase started from the UI pushes the item and its
/// tile transform onto a stack before it is handed to base.Purchase, and both outcome handlers pop
/// it again. ProcessCosts reads only the first cost entry and routes it to the in-app purchase
/// path, a Sparks or Kudos deduction, or failure. When a balance is too low, a can't-afford popup
/// decides between spending and failing. ProcessReward credits currencies and generates card packs,
/// and events let other code react to attempts, opened packs and completed purchases.
/// </summary>
internal sealed class StoreManager : global::BrivaRo.Store.StoreManagerBase
{
	[global::UnityEngine.SerializeField]
	private global::FFPooledAudio.FFSoundMarker m_SpendSparksSound;
	[global::UnityEngine.SerializeField]
	private global::FFPooledAudio.FFSoundMarker m_SpendKudosSound;
	/// <summary>
	/// Holds one entry for each purchase started through PurchaseAtUITransform or
	/// ReserveItemPurchase. Entries come off last-in first-out, so overlapping purchases are
	/// expected to finish in the reverse of the order they started.
	/// </summary>
	private global::System.Collections.Generic.Stack<global::StoreManager.PathInformation> m_PathStack = new global::System.Collections.Generic.Stack<global::StoreManager.PathInformation>();
	/// <summary>
	/// Set each time an entry is popped, so it still describes the most recent finished UI purchase
	/// after the stack is empty.
	/// </summary>
	private global::StoreManager.PathInformation m_LastPurchaseInformation;

	public event global::StoreManager.PurchaseSucceededEventHandler OnPurchaseSucceeded;

	public event global::StoreManager.CardPackOpenedEventHandler OnCardPackOpened;

	public event global::StoreManager.ItemDelegate OnAttemptPurchaseSparks;

	public event global::StoreManager.ItemFlagDelegate OnItemPurchaseFailedInsufficientSparks;

	public event global::StoreManager.ItemDelegate OnAttemptPurchaseKudos;

	public event global::StoreManager.ItemFlagDelegate OnItemPurchaseFailedInsufficientKudos;

	public static global::StoreManager instance { get; private set; }

	protected void Awake()
	{
		// The first StoreManager to wake keeps the static instance. A later one logs an error and
		// leaves instance pointing at the first.
		if (global::StoreManager.instance != null)
		{
			global::UnityEngine.Debug.LogError(global::jf.axu(375681964), base.gameObject);
			return;
		}
		global::StoreManager.instance = this;
	}

	protected void Start()
	{
		// Registers a debug toggle, off by default, whose callback IAPTransactionFailed switches
		// simulated receipt failure on the Unity IAP provider.
		global::MoonBug.AddToggle(-1, global::jf.axu(375681937), false, new global::MoonBug.CustomToggleCallback(this.IAPTransactionFailed));
	}

	public bool IsItemAvailableForPurchase(global::SelnoRelClient.Store.Core.InAppPurchaseCost cost, out string formattedCost)
	{
		// The provider's formatted price is returned to the caller even on success, so a tile can
		// show it directly.
		formattedCost = global::SingletonMonoBehaviour<global::BrivaRo.Store.IAPManager>.Instance.Provider.GetCostOfItem(cost);
		// An empty price, or one fixed string compared here, means the price cannot be shown. The
		// caller then gets the localised Buy label and false.
		if (string.IsNullOrEmpty(formattedCost) || formattedCost.Equals(global::jf.axu(375691656)))
		{
			formattedCost = global::SingletonMonoBehaviour<global::LocalisationManager>.Instance.GetLocalisation(global::LocalisationEnum.Buy);
			return false;
		}
		return true;
	}

	public bool IsItemAffordableBySparksOrKudos(global::SelnoRelClient.Store.Core.StoreCostPackage[] costs)
	{
		// A missing cost list counts as affordable.
		if (costs == null)
		{
			return true;
		}
		// Every Sparks and Kudos entry is checked against the current balance, and the first
		// shortfall returns false at once; other cost types are not checked. Example: a balance of
		// 50 against an entry of 80 Sparks returns false.
		for (int i = 0; i < costs.Length; i++)
		{
			global::SelnoRelClient.Welrovio.StoreItems.SparksCostPackage sparksCostPackage = costs[i] as global::SelnoRelClient.Welrovio.StoreItems.SparksCostPackage;
			if (sparksCostPackage != null)
			{
				int sparksBalance;
				global::SingletonMonoBehaviour<global::User>.Instance.GetSetting(global::jf.axu(375759943), out sparksBalance);
				if (sparksBalance < sparksCostPackage.decryptedSparks)
				{
					return false;
				}
			}
			global::SelnoRelClient.Welrovio.StoreItems.KudosCostPackage kudosCostPackage = costs[i] as global::SelnoRelClient.Welrovio.StoreItems.KudosCostPackage;
			if (kudosCostPackage != null)
			{
				int kudosBalance;
				global::SingletonMonoBehaviour<global::User>.Instance.GetSetting(global::jf.axu(375729622), out kudosBalance);
				if (kudosBalance < kudosCostPackage.decryptedKudos)
				{
					return false;
				}
			}
		}
		return true;
	}

	public global::SelnoRelClient.Store.Core.StoreFront GetStoreFront(string storeFrontName)
	{
		return base.StoreFrontCollection.GetStoreFront(storeFrontName);
	}

	public global::SelnoRelClient.Store.Core.StoreItem GetStoreItem(string storeFrontName, string storeItemName)
	{
		return base.StoreFrontCollection.GetStoreItem(storeFrontName, storeItemName);
	}

	/// <summary>
	/// Returns the newest pending purchase without removing it, or null when none is pending.
	/// </summary>
	private global::StoreManager.PathInformation PeekPurchaseInformation()
	{
		if (this.m_PathStack.Count > 0)
		{
			return this.m_PathStack.Peek();
		}
		return null;
	}

	public global::StoreManager.PathInformation LastPurchaseInformation()
	{
		return this.m_LastPurchaseInformation;
	}

	public void ReserveItemPurchase(global::SelnoRelClient.Store.Core.StoreItem item, global::UnityEngine.Transform itemTransform)
	{
		this.m_PathStack.Push(new global::StoreManager.PathInformation
		{
			itemTransform = itemTransform,
			item = item
		});
	}

	/// <summary>
	/// Popping an empty stack logs an error and returns null without changing
	/// m_LastPurchaseInformation.
	/// </summary>
	public global::StoreManager.PathInformation PopPurchaseInformation()
	{
		if (this.m_PathStack.Count > 0)
		{
			this.m_LastPurchaseInformation = this.m_PathStack.Pop();
			return this.m_LastPurchaseInformation;
		}
		global::UnityEngine.Debug.LogError(global::jf.axu(375681276));
		return null;
	}

	public void ClearPurchaseInformationUIStack(global::UnityEngine.Transform itemTransform)
	{
		global::StoreManager.PathInformation pathInformation = this.PopPurchaseInformation();
		// The popped entry should belong to the tile whose purchase ended. A different transform
		// means purchases ended out of order, which is logged, but the entry has still been
		// removed.
		if (pathInformation != null && pathInformation.itemTransform != itemTransform)
		{
			global::UnityEngine.Debug.LogError(global::jf.axu(375681200));
		}
	}

	public void PurchaseAtUITransform(global::UnityEngine.Transform itemTransform, global::SelnoRelClient.Store.Core.StoreItem item, global::BrivaRo.Store.StoreManagerBase.SuccessHandler onSuccess, global::BrivaRo.Store.StoreManagerBase.FailureHandler onFailure)
	{
		// The entry is pushed before base.Purchase, so it is on the stack while the purchase runs.
		// Both wrappers pop it again whichever way the purchase ends.
		this.ReserveItemPurchase(item, itemTransform);
		global::BrivaRo.Store.StoreManagerBase.SuccessHandler successWrapper = delegate(global::SelnoRelClient.Store.Core.StoreItem purchasedItem)
		{
			this.ClearPurchaseInformationUIStack(itemTransform);
			if (onSuccess != null)
			{
				// The caller's handlers receive the item captured when the purchase began, not the
				// item passed back to the wrapper.
				onSuccess.Invoke(item);
			}
		};
		global::BrivaRo.Store.StoreManagerBase.FailureHandler failureWrapper = delegate(global::SelnoRelClient.Store.Core.StoreItem failedItem)
		{
			this.ClearPurchaseInformationUIStack(itemTransform);
			if (onFailure != null)
			{
				onFailure.Invoke(item);
			}
		};
		base.Purchase(item, successWrapper, failureWrapper);
	}

	public override bool IsItemPurchased(int storeItemId)
	{
		// Ownership is read from the User purchase records.
		return global::SingletonMonoBehaviour<global::User>.Instance.CheckPurchase(storeItemId);
	}

	protected override void SetItemPurchased(int storeItemId, bool purchased)
	{
		// The purchase is recorded with User. Only an item that maps to a card other than a card
		// pack adds one copy to the inventory here; pack contents are added in ProcessReward.
		global::SingletonMonoBehaviour<global::User>.Instance.Purchase(storeItemId);
		global::CardDefinition cardDefinition = global::SingletonMonoBehaviour<global::CardManager>.Instance.FindCardByStoreItemId(storeItemId);
		// The UnityEngine.Object truth test skips the inventory step when no card is found or the
		// card object is destroyed.
		if (cardDefinition && cardDefinition.Category != global::CardDefinition.CardCategory.CardPack)
		{
			global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(cardDefinition, true, 1);
		}
	}

	protected override void ProcessCosts(global::SelnoRelClient.Store.Core.StoreItem item, global::BrivaRo.Store.StoreManagerBase.SuccessHandler onSuccess, global::BrivaRo.Store.StoreManagerBase.FailureHandler onFailure)
	{
		// An item with no costs succeeds at once without charging anything.
		if (item.Costs == null || item.Costs.Length == 0)
		{
			if (onSuccess != null)
			{
				onSuccess.Invoke(item);
			}
		}
		else
		{
			// Only the first cost entry decides how the item is paid for; later entries are not
			// read here.
			global::SelnoRelClient.Store.Core.InAppPurchaseCost inAppPurchaseCost = item.Costs[0] as global::SelnoRelClient.Store.Core.InAppPurchaseCost;
			if (inAppPurchaseCost != null)
			{
				this.ProcessCostsIAP(item, inAppPurchaseCost, onSuccess, onFailure);
			}
			else
			{
				global::SelnoRelClient.Welrovio.StoreItems.SparksCostPackage sparksCostPackage = item.Costs[0] as global::SelnoRelClient.Welrovio.StoreItems.SparksCostPackage;
				if (sparksCostPackage != null)
				{
					// Deducts the price by adding a negative quantity of the card named with the
					// same key that is used to read the Sparks balance.
					global::System.Action spendSparks = delegate()
					{
						// Sparks purchases save the inventory before reporting success; the Kudos
						// branch below does not.
						global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(global::SingletonMonoBehaviour<global::CardManager>.Instance.GetCardByName(global::jf.axu(375759943)), true, -sparksCostPackage.decryptedSparks);
						global::SingletonMonoBehaviour<global::CardManager>.Instance.SaveInventory();
						if (onSuccess != null)
						{
							onSuccess.Invoke(item);
						}
					};
					int sparksBalance;
					global::SingletonMonoBehaviour<global::User>.Instance.GetSetting(global::jf.axu(375759943), out sparksBalance);
					// When the balance is short, the attempt event fires and the popup receives
					// the shortfall; for example, a price of 120 with a balance of 45 passes 75.
					// The popup's first callback runs the deduction and its second reports
					// failure.
					if (sparksBalance < sparksCostPackage.decryptedSparks)
					{
						if (this.OnAttemptPurchaseSparks != null)
						{
							this.OnAttemptPurchaseSparks(item);
						}
						global::UISingletonScreen<global::CantAffordSparks>.Instance.ShowCantAffordPopup(sparksCostPackage.decryptedSparks - sparksBalance, delegate
						{
							spendSparks.Invoke();
						}, delegate
						{
							if (onFailure != null)
							{
								onFailure.Invoke(item);
							}
						});
					}
					else
					{
						// With enough balance, the deduction and success callback run
						// synchronously, with no popup.
						spendSparks.Invoke();
					}
				}
				else
				{
					global::SelnoRelClient.Welrovio.StoreItems.KudosCostPackage kudosCostPackage = item.Costs[0] as global::SelnoRelClient.Welrovio.StoreItems.KudosCostPackage;
					if (kudosCostPackage != null)
					{
						// Follows the Sparks pattern, using the Kudos card and balance key.
						global::System.Action spendKudos = delegate()
						{
							global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(global::SingletonMonoBehaviour<global::CardManager>.Instance.GetCardByName(global::jf.axu(375729622)), true, -kudosCostPackage.decryptedKudos);
							if (onSuccess != null)
							{
								onSuccess.Invoke(item);
							}
						};
						int kudosBalance;
						global::SingletonMonoBehaviour<global::User>.Instance.GetSetting(global::jf.axu(375729622), out kudosBalance);
						// The shortfall passed to the popup is price minus balance; for example,
						// 30 Kudos needed with 10 held passes 20.
						if (kudosBalance < kudosCostPackage.decryptedKudos)
						{
							if (this.OnAttemptPurchaseKudos != null)
							{
								this.OnAttemptPurchaseKudos(item);
							}
							global::UISingletonScreen<global::CantAffordKudos>.Instance.ShowCantAffordPopup(kudosCostPackage.decryptedKudos - kudosBalance, delegate
							{
								spendKudos.Invoke();
							}, delegate
							{
								if (onFailure != null)
								{
									onFailure.Invoke(item);
								}
							});
						}
						else
						{
							spendKudos.Invoke();
						}
					}
					else
					{
						// A first cost of any other type is logged with its type and the item
						// name, then reported as a failure.
						global::UnityEngine.Debug.LogError(string.Format(global::jf.axu(375681030), item.Costs[0].GetType(), item.Name));
						if (onFailure != null)
						{
							onFailure.Invoke(item);
						}
					}
				}
			}
		}
	}

	protected override void ProcessCostsIAP(global::SelnoRelClient.Store.Core.StoreItem item, global::SelnoRelClient.Store.Core.InAppPurchaseCost iapCost, global::BrivaRo.Store.StoreManagerBase.SuccessHandler onSuccess, global::BrivaRo.Store.StoreManagerBase.FailureHandler onFailure)
	{
		// Holds an app background sync lock and shows the wait screen for the whole store
		// transaction. The wrappers below hide the wait screen and release the lock again on
		// either outcome.
		global::SingletonMonoBehaviour<global::GameController>.Instance.AddAppBackgroundSyncLock();
		global::UISingletonScreen<global::WaitScreen>.Instance.ShowMenu();
		// These wrappers pass on the item reported by the base call, whereas PurchaseAtUITransform
		// passes its captured item.
		global::BrivaRo.Store.StoreManagerBase.SuccessHandler successWrapper = delegate(global::SelnoRelClient.Store.Core.StoreItem purchasedItem)
		{
			global::UISingletonScreen<global::WaitScreen>.Instance.HideMenu();
			global::SingletonMonoBehaviour<global::GameController>.Instance.ReleaseAppBackgroundSyncLock();
			if (onSuccess != null)
			{
				onSuccess.Invoke(purchasedItem);
			}
		};
		global::BrivaRo.Store.StoreManagerBase.FailureHandler failureWrapper = delegate(global::SelnoRelClient.Store.Core.StoreItem failedItem)
		{
			global::UISingletonScreen<global::WaitScreen>.Instance.HideMenu();
			global::SingletonMonoBehaviour<global::GameController>.Instance.ReleaseAppBackgroundSyncLock();
			if (onFailure != null)
			{
				onFailure.Invoke(failedItem);
			}
		};
		base.ProcessCostsIAP(item, iapCost, successWrapper, failureWrapper);
	}

	public override void ProcessReward(global::SelnoRelClient.Store.Core.StoreItem item, global::SelnoRelClient.Store.Core.StoreRewardPackage rewardPackage, bool storingForLater)
	{
		global::System.Collections.Generic.List<global::CardDefinitionQuantity> cards = new global::System.Collections.Generic.List<global::CardDefinitionQuantity>();
		// Each reward type is tested separately, so a package that is an instance of several of
		// these types is credited once for each matching type.
		global::SelnoRelClient.Welrovio.StoreItems.SparksRewardPackage sparksRewardPackage = rewardPackage as global::SelnoRelClient.Welrovio.StoreItems.SparksRewardPackage;
		if (sparksRewardPackage != null)
		{
			// UnityEngine.Random.Range with int arguments excludes the maximum, so a minimum of 10
			// and a maximum of 20 grants 10 to 19.
			int sparksAmount = global::UnityEngine.Random.Range(sparksRewardPackage.decryptedMinSparks, sparksRewardPackage.decryptedMaxSparks);
			global::CardDefinition sparksCard = global::SingletonMonoBehaviour<global::CardManager>.Instance.GetCardByName(global::jf.axu(375759943));
			global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(sparksCard, true, sparksAmount);
		}
		global::TicketsReward ticketsReward = rewardPackage as global::TicketsReward;
		if (ticketsReward != null)
		{
			global::CardDefinition ticketsCard = global::SingletonMonoBehaviour<global::CardManager>.Instance.GetCardByName(global::jf.axu(375761413));
			global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(ticketsCard, true, ticketsReward.DecryptedQuantity);
		}
		global::SelnoRelClient.Welrovio.StoreItems.KudosRewardPackage kudosRewardPackage = rewardPackage as global::SelnoRelClient.Welrovio.StoreItems.KudosRewardPackage;
		if (kudosRewardPackage != null)
		{
			// Kudos uses the same integer range rule, so the upper bound is drawn only when it
			// equals the lower bound.
			int kudosAmount = global::UnityEngine.Random.Range(kudosRewardPackage.decryptedMinKudos, kudosRewardPackage.decryptedMaxKudos);
			global::CardDefinition kudosCard = global::SingletonMonoBehaviour<global::CardManager>.Instance.GetCardByName(global::jf.axu(375729622));
			global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(kudosCard, true, kudosAmount);
		}
		global::CardPackRewardPackageBase cardPackRewardPackageBase = rewardPackage as global::CardPackRewardPackageBase;
		if (cardPackRewardPackageBase != null)
		{
			// Packs draw only from cards unlocked up to the player's current XP level.
			global::CardDefinition[] unlockedCards = global::SingletonMonoBehaviour<global::CardManager>.Instance.DataClient.GetCardsUnlockedUptoXPLevel(global::SingletonMonoBehaviour<global::XPManager>.Instance.CurrentXPLevel.XPLevel);
			global::CardDefinition[] generatedCards = global::SingletonMonoBehaviour<global::CardPackManager>.Instance.GenerateCardPack(global::System.Linq.Enumerable.ToList<global::CardDefinition>(unlockedCards), cardPackRewardPackageBase).ToArray();
			// The generated cards become card-and-quantity pairs, which are added to the inventory
			// and also passed to the pack screen and the event.
			cards = global::CardDefinitionQuantity.CreateList(generatedCards);
			for (int i = 0; i < cards.Count; i++)
			{
				// Each add passes false, and a single SaveInventory call follows the loop.
				global::SingletonMonoBehaviour<global::CardManager>.Instance.AddToInventory(cards[i].Card, false, cards[i].Quantity);
			}
			global::SingletonMonoBehaviour<global::CardManager>.Instance.SaveInventory();
			// When the reward is stored for later, no pack screen is shown, but OnCardPackOpened
			// still fires with the cards.
			if (!storingForLater)
			{
				global::OpenCardPackScreen openCardPackScreen = global::UISingletonScreen<global::OpenCardPackScreen>.Instance;
				openCardPackScreen.PrepareCardsForDisplay(item, cards, new global::System.Action<global::UIScreen>(global::StoreManager.HideWaitScreen));
			}
			if (this.OnCardPackOpened != null)
			{
				this.OnCardPackOpened(item, cards);
			}
		}
	}

	public override void OnPurchaseComplete(global::SelnoRelClient.Store.Core.StoreItem item, bool restoring, bool storingForLater)
	{
		if (this.OnPurchaseSucceeded != null)
		{
			this.OnPurchaseSucceeded(item, restoring, storingForLater);
		}
	}

	public void IAPTransactionFailed(bool failed)
	{
		// Only a UnityIAPProvider takes the simulated receipt failure flag; any other provider
		// logs an error and the flag is dropped.
		global::BrivaRo.Store.UnityIAPProvider unityIAPProvider = global::SingletonMonoBehaviour<global::BrivaRo.Store.IAPManager>.Instance.Provider as global::BrivaRo.Store.UnityIAPProvider;
		if (unityIAPProvider != null)
		{
			unityIAPProvider.TestReceiptFailure = failed;
			return;
		}
		global::UnityEngine.Debug.LogError(global::jf.axu(375681478));
	}

	private static void HideWaitScreen(global::UIScreen screen)
	{
		screen.HideMenu();
	}

	/// <summary>
	/// Pairs a store item with the UI transform of the tile that started buying it.
	/// </summary>
	public sealed class PathInformation
	{
		public global::UnityEngine.Transform itemTransform;
		public global::SelnoRelClient.Store.Core.StoreItem item;
	}

	public delegate void ItemFlagDelegate(global::SelnoRelClient.Store.Core.StoreItem item, bool flag);

	public delegate void ItemDelegate(global::SelnoRelClient.Store.Core.StoreItem item);

	public delegate void CardPackOpenedEventHandler(global::SelnoRelClient.Store.Core.StoreItem item, global::System.Collections.Generic.List<global::CardDefinitionQuantity> cards);

	public delegate void PurchaseSucceededEventHandler(global::SelnoRelClient.Store.Core.StoreItem item, bool restoring, bool storingForLater);
}
