namespace BrivaRo.Store
{
	using SelnoRelClient;
	using SelnoRelClient.SimpleIAP;
	using SelnoRelClient.SimpleIAP.SimpleVerification;
	using SelnoRelClient.Store.Core;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Purchasing;
	using UnityEngine.Purchasing.Extension;

	/// <summary>
	/// This implementation of IAPProvider communicates with the Unity IAP system
	/// to verify and fulfil purchases for the device it runs on.
	/// </summary>
	/// <remarks>
	/// If you have IAP applications on any other platforms, and one or more of those apps
	/// has not been added the SelnoRel Admin Site, then specific IAP product IDs will be
	/// missing from the IAP Items that are passed into this.Prepare(int). This can cause
	/// Unity IAP to fail to initialise on the IAP application platform.
	/// <para/>
	/// For this reason, you may need to create skeleton IAP items in SelnoRel for any IAP
	/// applications that do not have matching items.
	/// 
	/// NOTE:
	/// Using Unity IAP 1.11.0
	/// </remarks>
	public class UnityIAPProvider : IAPProvider, IStoreListener
	{
		/// <summary>
		/// Indicates if Unity IAP was already initialised or not.
		/// <para/>
		/// When a Unity scene reloads, previously initialised Unity
		/// systems remain in their initialised state. By keeping
		/// track of initialisation status here, we can avoid
		/// problems of initialising Unity IAP twice.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private static bool s_UnityPurchasingInitialised;

		public bool ReceiptNoSelnorelFallback
		{
			get
			{
				return m_ReceiptNoSelnorelFallback;
			}

			set
			{
				m_ReceiptNoSelnorelFallback = value;
			}
		}

		public bool TestReceiptFailure
		{
			get
			{
				return m_TestReceiptFailure;
			}

			set
			{
				m_TestReceiptFailure = value;
			}
		}

		public enum DebugResponseMode
		{
			Success,
			ExistingPurchasePending,
			ProductUnavailable,
			PurchasingUnavailable,
			SignatureInvalid,
			UserCancelled,
			PaymentDeclined,
			Unknown
		}

		/// <summary>
		/// Flag to prevent double-checking in the same run of IAP receipts.
		/// </summary>
		private bool m_ReceiptNoSelnorelFallback;

		/// <summary>
		/// A flag only to be used in the developement process, used to test fuznet receipt failures.
		/// </summary>
		private bool m_TestReceiptFailure;

		private BasicSelnoRelter m_BasicSelnoRelter;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool m_VerifyReceipts;

		/// <summary>
		/// Reference to the Unity IAP store controller.
		/// <para/>
		/// This may be null if initialisation did not succeed.
		/// </summary>
		private IStoreController m_StoreController;

		/// <summary>
		/// Reference to the Unity IAP store extensions.
		/// <para/>
		/// This may be null if initialisation did not succeed.
		/// </summary>
		private IExtensionProvider m_StoreExtensions;

		/// <summary>
		/// Dictionary of all IAPProductMapping items created
		/// during the call Prepare(IList<StoreFront>, bool).
		/// </summary>
		private Dictionary<string, IAPProductMapping> m_IAPProductMapping;

		private List<QueuedIAPPurchase> m_QueuedItems;

		private Exception m_UnityPurchasingInitialisationError;

		private Queue<Action> m_MainThreadQueue;

		[SerializeField]
		private float m_EditorPurchaseDelay = 1f;

		[SerializeField]
		private DebugResponseMode m_EditorResponseTest = DebugResponseMode.UserCancelled;
		
		/// <summary>
		/// Class constructor.
		/// </summary>
		public UnityIAPProvider()
		{
			m_IAPProductMapping = new Dictionary<string, IAPProductMapping>();
			m_QueuedItems = new List<QueuedIAPPurchase>();
			m_MainThreadQueue = new Queue<Action>();
		}

		public static bool UnityPurchasingInitialised
		{
			get
			{
				return s_UnityPurchasingInitialised;
			}
		}

		private static void SetUnityPurchasingInitialised(bool value)
		{
			s_UnityPurchasingInitialised = value;
		}

		public bool VerifyReceipts
		{
			get
			{
				return m_VerifyReceipts;
			}
		}

		private void SetVerifyReceipts(bool value)
		{
			m_VerifyReceipts = value;
		}

		public static string PlatformStoreName
		{
			get
			{
				return jf.axu(375725256);
			}
		}

		/// <summary>
		/// Registers the IAP products of the specified store fronts with Unity IAP.
		/// </summary>
		public override void Prepare(IList<StoreFront> store_front_list, bool verify_receipts)
		{
			// The previous mapping is cleared before the rebuild, so a null list leaves the
			// mapping empty, and every later purchase finds no product mapping.
			SetVerifyReceipts(verify_receipts);
			m_IAPProductMapping.Clear();
			m_BasicSelnoRelter = SelnoRelterManager.Instance.GetSelnoRelter(null);

			// On a null list Unity IAP is not initialised, and IsInitialized stays false unless an
			// earlier Prepare already initialised it.
			if (store_front_list == null)
			{
				UnityEngine.Debug.LogError(jf.axu(375747189));
				return;
			}
			int store_front_index;
			int store_item_index;
			int store_item_cost_index;
			for (store_front_index = 0; store_front_index < store_front_list.Count; store_front_index++)
			{
				for (store_item_index = 0; store_item_index < store_front_list[store_front_index].Items.Length; store_item_index++)
				{
					// Null items and items without costs are skipped, so the remaining items still
					// get registered.
					if (store_front_list[store_front_index].Items[store_item_index] == null || store_front_list[store_front_index].Items[store_item_index].Costs == null)
					{
						LogWarning(jf.axu(375747125));
						continue;
					}
					for (store_item_cost_index = 0; store_item_cost_index < store_front_list[store_front_index].Items[store_item_index].Costs.Length; store_item_cost_index++)
					{
						StoreItem store_item = store_front_list[store_front_index].Items[store_item_index];
						InAppPurchaseCost inAppPurchaseCost = store_item.Costs[store_item_cost_index] as InAppPurchaseCost;
						// Costs that are not InAppPurchaseCost are ignored. An item with several
						// IAP costs gets one mapping entry per product ID.
						if (inAppPurchaseCost != null)
						{
							string platformSpecificProductId = IAPProductMapping.GetPlatformSpecificProductId(inAppPurchaseCost);
							if (!string.IsNullOrEmpty(platformSpecificProductId))
							{
								IAPProductMapping productMapping;
								// The key is the platform-specific ID. Store items that share one
								// product ID share one mapping, so Unity IAP sees that product
								// once.
								if (m_IAPProductMapping.TryGetValue(platformSpecificProductId, out productMapping))
								{
									productMapping.AddStoreItem(store_item);
								}
								else
								{
									productMapping = new IAPProductMapping(store_item);
									m_IAPProductMapping.Add(platformSpecificProductId, productMapping);
								}
							}
							else
							{
								LogWarning(string.Format(jf.axu(375747563), store_item.Name, PlatformStoreName));
							}
						}
					}
				}
			}
			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance(), new IPurchasingModule[0]);
			Dictionary<string, IAPProductMapping>.Enumerator enumerator = m_IAPProductMapping.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IAPProductMapping value = enumerator.Current.Value;
				ConfigurationBuilder configurationBuilder2 = configurationBuilder;
				string productId = value.GetPlatformSpecificProductId();
				// The product type comes from the mapping's cost, and each product is registered
				// under PlatformStoreName only.
				ProductType productType = (!value.CostIsConsumable()) ? ProductType.NonConsumable : ProductType.Consumable;
				IDs o = new IDs();
				o.Add(value.GetPlatformSpecificProductId(), new string[]
				{
				PlatformStoreName
				});
				configurationBuilder2.AddProduct(productId, productType, o);
			}
			// With zero products Unity IAP is never initialised. The controller stays null and
			// every Purchase logs an error instead of buying.
			if (configurationBuilder.products.Count == 0)
			{
				LogWarning(jf.axu(375747492));
			}
			else if (!UnityPurchasingInitialised)
			{
				try
				{
					// Initialize returns before the store answers. The outcome arrives later
					// through OnInitialized or OnInitializeFailed.
					UnityEngine.Purchasing.UnityPurchasing.Initialize(this, configurationBuilder);
					m_UnityPurchasingInitialisationError = null;
				}
				catch (ArgumentException ex)
				{
					m_UnityPurchasingInitialisationError = ex;
					LogError(string.Format(jf.axu(375747447), ex.Message, ex.StackTrace));
				}
				// This is set even after an ArgumentException, so a later Prepare does not try to
				// initialise again.
				SetUnityPurchasingInitialised(true);
				Log(string.Format(jf.axu(375746782), configurationBuilder.products.Count));
			}
			else
			{
				Log(jf.axu(375746690));
			}
		}

		/// <summary>
		/// Called by the Unity IAP system after initialisation is completed.
		/// </summary>
		/// <param name="controller"></param>
		/// <param name="extensions"></param>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Log(jf.axu(375748117));
			// Both references must be set for IsInitialized to report true.
			m_StoreController = controller;
			m_StoreExtensions = extensions;
		}

		public override bool IsInitialized()
		{
			bool result;
			if (m_StoreController != null)
			{
				result = (m_StoreExtensions != null);
			}
			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Requests a purchase from the store provider.
		/// </summary>
		/// <param name="item"></param>
		public override void Purchase(StoreItem item)
		{
			// A recorded initialisation error only adds a warning. The purchase is still attempted
			// if the controller exists.
			if (m_UnityPurchasingInitialisationError != null)
			{
				LogWarning(string.Format(jf.axu(375746634), m_UnityPurchasingInitialisationError.Message, m_UnityPurchasingInitialisationError.StackTrace));
			}
			// Exceptions are logged and not rethrown. In that case no purchase result is reported
			// to the caller.
			try
			{
				if (IsInitialized())
				{
					float editorPurchaseDelay = 0f;
					if (editorPurchaseDelay <= FxMath.Zero)
						Buy(item);
					else
					{
						LogWarning(string.Format(jf.axu(375747052), item.Name, editorPurchaseDelay));
						StartCoroutine(ThenDelay(editorPurchaseDelay, delegate
						{
							Buy(item);
						}));
					}
				}
				else
					LogError(string.Format(jf.axu(375746990), item.Name));
			}
			catch (Exception ex)
			{
				LogError(jf.axu(375746927) + ex);
			}
		}

		/// <summary>
		/// Restores all previously unfulfilled purchases.
		/// </summary>
		public override void RestorePurchases(Action<bool> fc)
		{
			if (!IsInitialized())
			{
				Log(jf.axu(375746898));
				if (fc != null)
				{
					fc(false);
				}
				return;
			}
			// On Android, owned non-consumables are replayed locally. fc(true) is reported before
			// the queued verifications run in Update.
			if (Application.platform == RuntimePlatform.Android)
			{
				RestorePurchasesUnityIAP();
				if (fc != null)
				{
					fc(true);
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				Log(jf.axu(375748335));
				IAppleExtensions extension = m_StoreExtensions.GetExtension<IAppleExtensions>();
				// On Apple platforms the restored purchases arrive through ProcessPurchase. This
				// callback only reports whether the restore request itself succeeded.
				extension.RestoreTransactions(delegate(bool is_successful)
				{
					Log(jf.axu(375747802) + is_successful.ToString());
					if (fc != null)
					{
						fc(is_successful);
					}
				});
			}
			else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				// The editor only simulates a restore. Just DebugResponseMode.Success counts as
				// success, after m_EditorPurchaseDelay seconds.
				StartCoroutine(ThenDelay(m_EditorPurchaseDelay, delegate
				{
					Log(jf.axu(375747731) + m_EditorResponseTest.ToString());
					if (fc != null)
					{
						fc(m_EditorResponseTest == DebugResponseMode.Success);
					}
				}));
			}
			else
			{
				LogError(jf.axu(375748290));
				if (fc != null)
				{
					fc(false);
				}
			}
		}

		/// <summary>
		/// Remembers the specified item as a purchase in progress.
		/// </summary>
		/// <param name="item"></param>
		private void AddQueuedPurchase(StoreItem item)
		{
			InAppPurchaseCost inAppPurchaseCost = null;
			// Only the first IAP cost is used, the same rule GetProductMappingForStoreItem
			// follows.
			for (int i = 0; i < item.Costs.Length; i++)
			{
				inAppPurchaseCost = item.Costs[i] as InAppPurchaseCost;
				if (inAppPurchaseCost != null)
				{
					break;
				}
			}
			if (inAppPurchaseCost != null)
			{
				List<QueuedIAPPurchase> queuedItems = m_QueuedItems;
				QueuedIAPPurchase queuedPurchase = new QueuedIAPPurchase();
				queuedPurchase.ItemId = item.ItemId;
				queuedPurchase.Cost = inAppPurchaseCost;
				queuedItems.Add(queuedPurchase);
				Log(jf.axu(375748255) + item.ItemId);
			}
			else
			{
				LogError(jf.axu(375748223) + item.ItemId);
			}
		}

		/// <summary>
		/// Removes and returns the queued purchase for the specified product id.
		/// </summary>
		/// <param name="productId"></param>
		/// <returns>The queued purchase, or null if there is none.</returns>
		private QueuedIAPPurchase RemoveQueuedPurchase(string productId)
		{
			// The first matching entry is taken, so two queued buys of one product are matched
			// oldest first. Entries with a null Cost are logged and left in the list.
			for (int i = 0; i < m_QueuedItems.Count; i++)
			{
				QueuedIAPPurchase queuedPurchase = m_QueuedItems[i];
				if (queuedPurchase.Cost != null)
				{
					string platformSpecificProductId = IAPProductMapping.GetPlatformSpecificProductId(queuedPurchase.Cost);
					if (platformSpecificProductId == productId)
					{
						m_QueuedItems.RemoveAt(i);
						Log(jf.axu(375748151) + queuedPurchase.ItemId);
						return queuedPurchase;
					}
				}
				else
				{
					LogError(jf.axu(375748223) + queuedPurchase.ItemId);
				}
			}
			return null;
		}

		/// <summary>
		/// Called by the Unity IAP system after initialisation fails.
		/// </summary>
		/// <param name="error"></param>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Only the first error is kept, so an ArgumentException recorded by Prepare is not
			// replaced.
			LogError(jf.axu(375748569) + error.ToString());
			if (m_UnityPurchasingInitialisationError == null)
			{
				m_UnityPurchasingInitialisationError = new Exception(jf.axu(375748569) + error.ToString());
			}
		}

		/// <summary>
		/// Used for restoring purchases.
		/// </summary>
		private void RestorePurchasesUnityIAP()
		{
			// Consumables are not restored here. Only non-consumables that still hold a receipt
			// are replayed.
			int num = 0;
			for (int i = 0; i < m_StoreController.products.all.Length; i++)
			{
				if (m_StoreController.products.all[i].definition.type == ProductType.NonConsumable && m_StoreController.products.all[i].hasReceipt)
				{
					Log(jf.axu(375748532) + m_StoreController.products.all[i].definition.id);
					ProcessPurchase(m_StoreController.products.all[i]);
					num++;
				}
			}
			Log(jf.axu(375748452) + num + jf.axu(375748429));
		}

		/// <summary>
		/// Process a successful purchase from the Unity IAP system.
		/// </summary>
		/// <param name="eventArgs"></param>
		/// <returns>PurchaseProcessingResult.Pending</returns>
		public PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs eventArgs)
		{
			return ProcessPurchase(eventArgs.purchasedProduct);
		}

		public PurchaseProcessingResult ProcessPurchase(Product purchase)
		{
			// Purchases of unmapped IDs are only logged, and they are never confirmed with the
			// store.
			if (m_IAPProductMapping.ContainsKey(purchase.definition.id))
			{
				m_MainThreadQueue.Enqueue(delegate
				{
					VerifyPurchased(purchase);
				});
			}
			else
			{
				LogError(string.Format(jf.axu(375748434), purchase.definition.id));
			}
			// The result is always Pending. Confirmation happens later, in OnPurchaseComplete or
			// in HandlePurchaseFailure for SignatureInvalid.
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// Verify the receipt of the specified purchase.
		/// </summary>
		/// <param name="purchase"></param>
		private void VerifyPurchased(Product purchase)
		{
			// When verification is on, the purchase completes only after the server answers.
			if (VerifyReceipts)
			{
				string payload = purchase.receipt;
				// This replaces the real receipt, so verification is expected to fail.
				if (m_TestReceiptFailure)
				{
					LogWarning(jf.axu(375747802));
					payload = jf.axu(375747731);
				}
				VerifyGooglePlayReceipt verifyGooglePlayReceipt = new VerifyGooglePlayReceipt(IAPManager.GetBase64ReceiptPayload(payload));

				verifyGooglePlayReceipt.selnorelRequestCompleteCallback = delegate (SelnoRelRequest request)
				{
					// networkErrorAsSelnoRelError makes network errors take this path too.
					// OnPurchaseFailed is called directly and does not confirm, so the purchase
					// stays pending with the store.
					if (request.error != null)
					{
						Log(jf.axu(375747783) + request.error + jf.axu(375747725));
						OnPurchaseFailed(purchase, PurchaseFailureReason.SignatureInvalid);
					}
					else
					{
						Log((jf.axu(375747975)) + (request as VerifyGooglePlayReceipt));
						IAPPurchaseVerificationResponse iapverificationResponse = (request as VerifyGooglePlayReceipt).IAPVerificationResponse;
						StoreItem storeItemById = Store.Instance.GetStoreItemById(iapverificationResponse.StoreItemId);

						OnPurchaseComplete(purchase);
					}
				};
				BasicSelnoRelter basicSelnoRelter = m_BasicSelnoRelter;
				VerifyGooglePlayReceipt request2 = verifyGooglePlayReceipt;
				BasicSelnoRelter.Options options = new BasicSelnoRelter.Options();
				options.networkErrorAsSelnoRelError = true;
				basicSelnoRelter.Send(request2, options);

			}
			else
			{
				// Without verification the purchase is completed without any server check.
				LogError(jf.axu(375747925));
				OnPurchaseComplete(purchase);
			}
		}

		/// <summary>
		/// Buys the specified item.
		/// </summary>
		/// <param name="clientStoreItem">Client store item.</param>
		private void Buy(StoreItem clientStoreItem)
		{
			// Every check runs before AddQueuedPurchase, so a failure here leaves no queued entry.
			IAPProductMapping productMapping = GetProductMappingForStoreItem(clientStoreItem);
			if (productMapping == null)
			{
				LogError(string.Format(jf.axu(375749349), clientStoreItem.Name, clientStoreItem.ItemId));
				return;
			}
			Product product = m_StoreController.products.WithID(productMapping.GetPlatformSpecificProductId());
			if (product == null)
			{
				LogError(string.Format(jf.axu(375749296), clientStoreItem.Name, clientStoreItem.ItemId, productMapping.GetPlatformSpecificProductId()));
				return;
			}
			if (!product.availableToPurchase)
			{
				LogError(string.Format(jf.axu(375749210), clientStoreItem.Name, clientStoreItem.ItemId, productMapping.GetPlatformSpecificProductId()));
				// With nothing queued, CreatePurchaseResult falls back to the mapping's store
				// item.
				HandlePurchaseFailure(product, PurchaseFailureReason.PurchasingUnavailable);
				return;
			}
			AddQueuedPurchase(clientStoreItem);
			Log(string.Format(jf.axu(375749605), clientStoreItem.Name));
			// An owned non-consumable is not bought again. Its existing receipt is replayed
			// instead.
			if (product.definition.type == ProductType.NonConsumable && product.hasReceipt)
			{
				Log(jf.axu(375749591));
				ProcessPurchase(product);
			}
			else
			{
				m_StoreController.InitiatePurchase(product);
			}
		}

		/// <summary>
		/// Simulates a completed purchase of the specified product.
		/// </summary>
		/// <param name="productId"></param>
		public void RestorePurchaseTest(string productId)
		{
			UnityEngine.Debug.Log(jf.axu(375749526) + productId);
			IAPProductMapping productMapping = GetProductMapping(productId);
			if (productMapping == null)
			{
				UnityEngine.Debug.LogError(jf.axu(375749450) + productId);
				return;
			}
			// This path skips verification and store confirmation. It uses a fixed price of 99999
			// and an empty receipt.
			IAPPurchaseResult result = new IAPPurchaseResult();
			result.CurrencyCode = jf.axu(375749421);
			result.LocalPrice = 99999m;
			result.PlatformSpecificId = productId;
			result.StoreItemId = productMapping.GetStoreItem().ItemId;
			result.Receipt = string.Empty;
			result.Success = true;
			_OnPurchaseComplete(result);
		}

		/// <summary>
		/// Creates the purchase result for the specified product.
		/// </summary>
		/// <param name="product"></param>
		/// <returns>The result, or null if the product has no matching store item.</returns>
		private IAPPurchaseResult CreatePurchaseResult(Product product)
		{
			IAPPurchaseResult result = new IAPPurchaseResult();
			// The queued entry names the item actually bought. When several items share a product,
			// the mapping fallback can only supply one of them.
			QueuedIAPPurchase queuedPurchase = RemoveQueuedPurchase(product.definition.id);
			if (queuedPurchase != null)
			{
				result.StoreItemId = queuedPurchase.ItemId;
			}
			else
			{
				IAPProductMapping productMapping = GetProductMapping(product.definition.id);
				if (productMapping != null)
				{
					result.StoreItemId = productMapping.GetStoreItem().ItemId;
				}
				else
				{
					LogError(string.Format(jf.axu(375749435), product.definition.id));
					// A null result means the caller's purchase callback never fires for this
					// product.
					return null;
				}
			}
			result.LocalPrice = product.metadata.localizedPrice;
			// PlatformSpecificId takes the store-specific ID, which can differ from definition.id.
			result.PlatformSpecificId = product.definition.storeSpecificId;
			result.CurrencyCode = product.metadata.isoCurrencyCode;
			return result;
		}

		/// <summary>
		/// Reports a successful purchase and confirms it with the store.
		/// </summary>
		/// <param name="purchase"></param>
		private void OnPurchaseComplete(Product purchase)
		{
			if (purchase != null && purchase.definition != null)
			{
				Log(string.Format(jf.axu(375748854), purchase.definition.id));
			}
			else
			{
				LogError(jf.axu(375748823));
			}
			IAPPurchaseResult result = CreatePurchaseResult(purchase);
			if (result != null)
			{
				result.Success = true;
				result.Error = null;
				result.Receipt = purchase.receipt;
				// The result is reported before confirmation. If _OnPurchaseComplete throws, the
				// purchase is not confirmed and stays pending.
				_OnPurchaseComplete(result);
				Log(jf.axu(375748764));
				m_StoreController.ConfirmPendingPurchase(purchase);
				Log(jf.axu(375748691));
			}
		}

		private void HandlePurchaseFailure(Product product, PurchaseFailureReason reason)
		{
			// Only SignatureInvalid is confirmed, so the store stops redelivering it. Other
			// reasons leave the purchase pending.
			if (reason == PurchaseFailureReason.SignatureInvalid)
			{
				Log(jf.axu(375748630) + product.definition.id);
				m_StoreController.ConfirmPendingPurchase(product);
			}
			OnPurchaseFailed(product, reason);
		}

		/// <summary>
		/// Called by the Unity IAP system when a purchase fails.
		/// </summary>
		/// <param name="product"></param>
		/// <param name="reason"></param>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			string message = string.Format(jf.axu(375749024), product.definition.id, product.availableToPurchase, reason);
			switch (reason)
			{
				// A cancel is an expected outcome and is logged as normal. Every other reason is
				// logged as an error.
				case PurchaseFailureReason.UserCancelled:
					Log(message);
					break;
				default:
					LogError(message);
					break;
			}
			IAPPurchaseResult result = CreatePurchaseResult(product);
			if (result != null)
			{
				result.Success = false;
				result.Error = result.ToString();
				result.Receipt = null;
				_OnPurchaseComplete(result);
			}
		}

		private void Update()
		{
			// Count is checked again on every pass, so actions enqueued while draining also run in
			// this same frame.
			while (m_MainThreadQueue.Count > 0)
			{
				m_MainThreadQueue.Dequeue()();
			}
		}

		private IAPProductMapping GetProductMappingForStoreItem(StoreItem item)
		{
			// Only the first IAP cost is checked. If it is unmapped the result is null, even if a
			// later cost is mapped.
			for (int i = 0; i < item.Costs.Length; i++)
			{
				InAppPurchaseCost inAppPurchaseCost = item.Costs[i] as InAppPurchaseCost;
				if (inAppPurchaseCost != null)
				{
					string platformSpecificProductId = IAPProductMapping.GetPlatformSpecificProductId(inAppPurchaseCost);
					IAPProductMapping productMapping;
					if (m_IAPProductMapping.TryGetValue(platformSpecificProductId, out productMapping))
					{
						return productMapping;
					}
					return null;
				}
			}
			return null;
		}

		private IAPProductMapping GetProductMapping(string productId)
		{
			IAPProductMapping productMapping;
			if (m_IAPProductMapping.TryGetValue(productId, out productMapping))
			{
				return productMapping;
			}
			return null;
		}

		public override string GetCostOfItem(InAppPurchaseCost cost)
		{
			// Returns null before initialisation or when the store does not know the product.
			if (m_StoreController != null)
			{
				string platformSpecificProductId = IAPProductMapping.GetPlatformSpecificProductId(cost);
				Product product = m_StoreController.products.WithID(platformSpecificProductId);
				if (product != null)
				{
					return product.metadata.localizedPriceString;
				}
			}
			return null;
		}

		public void SetPurchaseDelay(float delay)
		{
			m_EditorPurchaseDelay = delay;
		}

		/// <summary>
		/// Invokes the specified callback after a certain delay.
		/// </summary>
		/// <param name="delay"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		private IEnumerator ThenDelay(float delay, Action callback)
		{
			// realtimeSinceStartup ignores Time.timeScale. With delay at or below zero the
			// callback runs without yielding.
			float endTime = Time.realtimeSinceStartup + delay;
			while (Time.realtimeSinceStartup < endTime)
			{
				yield return null;
			}
			callback();
		}

		/// <summary>
		/// ItemId records which store item was bought when several items share one product.
		/// </summary>
		private sealed class QueuedIAPPurchase
		{
			public int ItemId;
			public InAppPurchaseCost Cost;
		}
	}
}
