/*
 * Runs a main menu panel that shows a four-slot trick loadout (up, down, left, right) above a
 * scrollable inventory of trick cards, filtered to either air or grind tricks. When the parent
 * screen is pushed, it sizes the grid cells by screen aspect, rebuilds the loadout containers from
 * the CardLoadoutController slots, fills the inventory grids from CardManager, and enters
 * SelectState. Taps on every container are routed through the panel to the current StateBase.
 * SelectState highlights one card and shows its buttons, and SwapState lets the player pick a
 * loadout slot before both tables are rebuilt. Inventory change events queue card definitions,
 * which Update drains to refresh overlays, and a poll once a second sets the nav bar badge count
 * for the current mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class CardLoadoutPanel : MainMenuPanelController {
	//
	// Public API
	//
	[SerializeField]
	[Header( "CardLoadoutPanel" )]
	private eMode m_Mode;
	[SerializeField]
	public string m_SwipeSpritePrefix = "free_skate_swipe";	
	//
	// Inspector
	//
	[Header( "ScrollView" )]
	[SerializeField]
	private UIPanel m_InventoryScrollView;
	/// <summary>
	/// Instantiated for both inventory cards and loadout slot cards: CreateCardContainer clones its
	/// CardContainer component, while inventory cards look up the CardContainer among the clone's
	/// children.
	/// </summary>
	[SerializeField]
	private GameObject m_SmallCardContainerPrefab;
	[SerializeField]
	private GameObject m_CardListBannerPanel;
	/// <summary>
	/// Holds the base and main trick grids; setting repositionNow re-lays them out, and its
	/// UICenterOnChildOffset component drives SnapScroll.
	/// </summary>
	[SerializeField]
	private UITable m_GridsTable;
	/// <summary>
	/// Receives cards only in grind mode: the owned base grind trick cards.
	/// </summary>
	[SerializeField]
	private UIGrid m_BaseGrid;
	[SerializeField]
	private UIGrid m_MainTricks;
	[SerializeField]
	private GameObject m_LoadoutContainer;
	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_CardSelectSound;
	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_CardSwapSound;
	/// <summary>
	/// Vertical offset passed to CenterOn when SnapScroll centres the view on a label.
	/// </summary>
	[SerializeField]
	private float m_LabelSnapOffset = -200.0f;
	[SerializeField]
	private Transform m_BaseLabel;
	[SerializeField]
	private Transform m_MainTricksLabel;
	/// <summary>
	/// Used when the camera aspect is below 1.6; for example 4:3 (1.33) picks this value, while
	/// 16:9 (1.78) picks the phone value.
	/// </summary>
	[SerializeField]
	private float m_TabletAspectScaleLoadout = 0.85f;
	[SerializeField]
	private float m_PhoneAspectScaleLoadout = 1f;
	[SerializeField]
	private float m_TabletAspectScaleScroll = 0.85f;
	[SerializeField]
	private float m_PhoneAspectScaleScroll = 1f;
	/// <summary>
	/// Unscaled cell width and height for both grids; UpdateTableScale multiplies it by the scroll
	/// scale, e.g. 300 * 0.85 = 255.
	/// </summary>
	[SerializeField]
	private float m_OriginalCellSize = 300f;
	[Header( "Loadout Layout" )]
	[SerializeField]
	private Transform m_LoadoutContainerAnchor;
	/// <summary>
	/// Each LoadoutInfo supplies the placeholder transform that one slot's container is attached
	/// to.
	/// </summary>
	[SerializeField]
	private LoadoutInfo m_UpLoadoutInfo;
	[SerializeField]
	private LoadoutInfo m_DownLoadoutInfo;
	[SerializeField]
	private LoadoutInfo m_LeftLoadoutInfo;
	[SerializeField]
	private LoadoutInfo m_RightLoadoutInfo;
	[SerializeField]
	private LoadoutInfo m_SignatureLoadoutInfo;
	
	[SerializeField]
	private Vector3 m_LargeCardGlowScale = new Vector3( 0.36f, 0.322f, 0.38f );
	[SerializeField]
	private Vector3 m_SmallCardGlowScale = new Vector3( 0.317f, 0.322f, 0.327f );

	//
	// Members
	//
	// Cards for containers
	private GameObject[] m_Grids = new GameObject[ 5 ];
	/// <summary>
	/// Indices 0 to 3 hold the Up, Down, Left, Right slots; InitializeLoadout refreshes only the
	/// array for the current mode, so the other keeps the values from its last refresh.
	/// </summary>
	private TrickCardDefinition[] m_SelectedLoadoutCardsAir = new TrickCardDefinition[ 4 ];
	private TrickCardDefinition[] m_SelectedLoadoutCardsGrind = new TrickCardDefinition[ 4 ];
	private TrickCardDefinition[] m_AvailableCards; // Cards in the player's inventory
	/// <summary>
	/// Inventory containers from the last InitializeScrollViewCards, base grid first and then main
	/// grid.
	/// </summary>
	private CardContainer[] m_CardContainers;
	/// <summary>
	/// Order is Up, Down, Left, Right; null from RemoveLoadoutTricks until InitializeLoadout
	/// rebuilds it.
	/// </summary>
	private CardContainer[] m_LoadoutContainers; // Containers for the loadout
	// Cached card containers for the loadout
	private CardContainer m_UpCardContainer;
	private CardContainer m_DownCardContainer;
	private CardContainer m_LeftCardContainer;
	private CardContainer m_RightCardContainer;
	// State
	private StateBase m_State;
	// Scale values
	private float m_ScaleFactor = 1f;
	// Used to center the scroll view on a label
	private UICenterOnChildOffset m_CenterOnChildOffset;

	// Cards with pending notifications
	private List<CardDefinition> m_PendingNotificationCardDefs = new List<CardDefinition>();
	
	//
	// MainMenuPanelController
	//
	/// <summary>
	/// Whether this instance of MMP should allow messages from message manager
	/// </summary>
	public override bool AllowMessageManagerMessages { get { return true; } }
	// MessageManager space name for this panel
	public override string MessageManagerSpaceName { get { return "MainMenuPanel"; } }
	//
	// Parent screen functions
	//
	public override void OnParentScreenPushed() {
		// Cell sizes are set before the grids are filled, so the Reposition at the end of
		// InstantiateScrollViewCards uses them; the state begins after the tables exist because
		// SelectState.OnBeginState walks every container.
		base.OnParentScreenPushed();

		UpdateTableScale();
		InitializeTables();
		SetState( new SelectState() );
		// Defers RepositionTables instead of calling it here, so the table is laid out again after
		// this call returns.
		Invoke( "RepositionTables", 0f );
	}
	public override void OnParentScreenPopped() {
		// Destroys whatever m_Grids holds before the base controller handles the pop.
		DeinitializeTables();
		base.OnParentScreenPopped();
	}
	//
	// Public methods
	//
	public void RepositionTables() {
		m_GridsTable.repositionNow = true;
	}
	//
	// MonoBehaviour functions
	//
	void Update() {
		// m_State stays null until the first push, so no state updates run before then.
		if( m_State != null ) {
			m_State.Update();
		}

		// Queued inventory changes are applied every frame, whatever the current state.
		UpdateModifiedCards();
	}
	public void Start() {
		m_CenterOnChildOffset = m_GridsTable.GetComponent<UICenterOnChildOffset>();

		// The centring component is enabled only while a SnapScroll is running;
		// OnScrollPositionFinished switches it off again.
		if( m_CenterOnChildOffset ) {
			m_CenterOnChildOffset.enabled = false;
		}

		m_CardListBannerPanel.SetActive(true);
		// Inventory changes only queue the card; the affected containers are refreshed in
		// UpdateModifiedCards on the next Update.
		SingletonMonoBehaviour<CardManager>.Instance.OnCardInventoryChanged += OnCardItemAdd;
		// An unlock from the level-up popup rebuilds both tables at once instead of going through
		// the queue.
		UISingletonScreen<LevelUpPopup>.Instance.OnCardUnlocked += (card, quantity) => InitializeTables();

		// Update any new notifications
		InvokeRepeating("UpdateNotifications", 0f, 1f);
	}
	/// <summary>
	/// True on the frame the first touch begins or the left mouse button goes down.
	/// </summary>
	bool PressedUI() {
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
			return true;
		}

		if (Input.GetMouseButtonDown(0)) {
			return true;
		}

		return false;
	}
	/// <summary>
	/// Counts the cards with a pending upgrade whose loadout category belongs to the current mode,
	/// base or regular, and writes the count to that mode's nav bar badge; the other mode's badge
	/// is left as it was, and cards that are not trick cards never count.
	/// </summary>
	void UpdateNotifications() {
		var pendingNotificationCards = SingletonMonoBehaviour<CardManager>.Instance.GetAllCards().Where(card => SingletonMonoBehaviour<CardManager>.Instance.IsUpgradePending(card));
		
		if (m_Mode == eMode.Air) {
			SingletonMonoBehaviour<MainMenuNavBar>.Instance.LoadoutBadgeAirCount = pendingNotificationCards.Where(card => {
				TrickCardDefinition trickCard = card as TrickCardDefinition;

				if (trickCard) {
					return trickCard.LoadoutCategory == eLoadoutCategory.BaseTricksAir || trickCard.LoadoutCategory == eLoadoutCategory.Air;
				}

				return false;
			}).Count();
		}
		else if (m_Mode == eMode.Grind) {
			SingletonMonoBehaviour<MainMenuNavBar>.Instance.LoadoutBadgeGrindCount = pendingNotificationCards.Where(card => {
				TrickCardDefinition trickCard = card as TrickCardDefinition;

				if (trickCard) {
					return trickCard.LoadoutCategory == eLoadoutCategory.BaseTricksGrind || trickCard.LoadoutCategory == eLoadoutCategory.Grind;
				}

				return false;
			}).Count();
		}
	}
	/// <summary>
	/// Called to determine the scale to use based on the screen aspect ratio.
	/// </summary>
	void UpdateTableScale() {
		// Picks the tablet scroll scale below aspect 1.6 and applies it to both dimensions of both
		// grids.
		m_ScaleFactor = UICamera.mainCamera.aspect < 1.6f ? m_TabletAspectScaleScroll : m_PhoneAspectScaleScroll;

		m_MainTricks.cellHeight = m_OriginalCellSize * m_ScaleFactor;
		m_MainTricks.cellWidth = m_OriginalCellSize * m_ScaleFactor;
		m_BaseGrid.cellHeight = m_OriginalCellSize * m_ScaleFactor;
		m_BaseGrid.cellWidth = m_OriginalCellSize * m_ScaleFactor;
	}
	void InitializeTables() {
		// The loadout goes first because InstantiateScrollViewCards hides inventory cards found in
		// the selected loadout arrays, which InitializeLoadout refreshes.
		InitializeLoadout();
		InitializeScrollViewCards();
	}
	void DeinitializeTables() {
		for( int i = 0; i < m_Grids.Length; i++ ) {
			if( m_Grids[ i ] != null ) {
				Destroy( m_Grids[ i ] );
			}
		}
	}
	void InitializeScrollViewCards() {
		if( m_InventoryScrollView ) {
			m_InventoryScrollView.gameObject.SetActive( true );
		}

		// Both grids are emptied whatever the mode, so the base grid stays empty in air mode.
		DestroyGridContents( m_BaseGrid );
		DestroyGridContents( m_MainTricks );

		m_AvailableCards = SingletonMonoBehaviour<CardManager>.Instance.GetInventoryUpgradableTrickCards();
		// Unowned cards are all trick cards not in the upgradable inventory list.
		TrickCardDefinition[] unownedCards = SingletonMonoBehaviour<CardManager>.Instance.GetAllTrickCards().Where( card => !m_AvailableCards.Contains( card ) ).ToArray();

		m_CardContainers = null;

		List<CardContainer> cardScripts = new List<CardContainer>();
		List<TrickCardDefinition> trickGridMaterials = new List<TrickCardDefinition>();
		List<TrickCardDefinition> baseGridMaterials = new List<TrickCardDefinition>();

		// Add all of the owned cards in the correct order
		for( int i = 0; i < m_AvailableCards.Length; i++ ) {
			TrickCardDefinition cardDef = m_AvailableCards[ i ];

			// Base cards of the current mode go to the base list and regular tricks of the current
			// mode to the main list. Hidden cards and cards of the other mode are dropped, and any
			// other category throws.
			switch( cardDef.LoadoutCategory ) {
				case eLoadoutCategory.BaseTricksGrind:
				{
					if( m_Mode == eMode.Grind ) {
						baseGridMaterials.Add( cardDef );
					}
					
					break;
				}

				case eLoadoutCategory.BaseTricksAir:
				{
					if( m_Mode == eMode.Air ) {
						baseGridMaterials.Add( cardDef );
					}
					
					break;
				}

				case eLoadoutCategory.Air:
				{
					if( m_Mode == eMode.Air ) {
						trickGridMaterials.Add( cardDef );
					}

					break;
				}

				case eLoadoutCategory.Grind:
				{
					if( m_Mode == eMode.Grind ) {
						trickGridMaterials.Add( cardDef );
					}

					break;
				}

				case eLoadoutCategory.Hidden:
				{
					break;
				}

				default: {
					throw new NotImplementedException( cardDef.LoadoutCategory.ToString() );
				}
			}
		}

		// Sort the unowned cards by the minimum XP level of their card pack
		TrickCardDefinition[] unownedCardsFMI = unownedCards.OrderBy( ( input ) => SingletonMonoBehaviour<CardManager>.Instance.FindCardPackMinimumXPLevel( input ) ).ToArray();

		// Unowned cards are appended after the owned ones in the main list, ordered by their
		// pack's minimum XP level (OrderBy is stable, so ties keep GetAllTrickCards order);
		// unowned base cards are never shown.
		for( int i = 0; i < unownedCardsFMI.Length; i++ ) {
			TrickCardDefinition cardDef = unownedCardsFMI[ i ];

			switch (cardDef.LoadoutCategory) {
				case eLoadoutCategory.BaseTricksGrind:
				{
					break;
				}

				case eLoadoutCategory.BaseTricksAir:
				{
					break;
				}

				case eLoadoutCategory.Air:
				{
					if( m_Mode == eMode.Air ) {
						trickGridMaterials.Add( cardDef );
					}

					break;
				}

				case eLoadoutCategory.Grind:
				{
					if( m_Mode == eMode.Grind ) {
						trickGridMaterials.Add( cardDef );
					}

					break;
				}

				case eLoadoutCategory.Hidden:
				{
					break;
				}

				default: {
					throw new NotImplementedException( cardDef.LoadoutCategory.ToString() );
				}
			}
		}

		// Make sure the tricks have base on the mode
		// This is fragil :( 
		if( m_Mode == eMode.Grind ) {
			// Only grind mode instantiates the base list, so the base air cards collected above
			// get no containers.
			InstantiateScrollViewCards( m_BaseGrid, baseGridMaterials, ref cardScripts );
		}

		InstantiateScrollViewCards( m_MainTricks, trickGridMaterials, ref cardScripts);

		// Kept in display order: base grid containers, then main grid containers.
		m_CardContainers = cardScripts.ToArray();

		m_GridsTable.repositionNow = true;
	}
	void InitializeLoadout() {
		// You must remove the tricks before repurposing them
		RemoveLoadoutTricks();

		// Organize the new positions of the cards on the table. A loadout item is used to position the card in the right place and scale
		m_UpCardContainer = CreateCardContainer( m_LoadoutContainerAnchor, m_UpLoadoutInfo );
		m_DownCardContainer = CreateCardContainer( m_LoadoutContainerAnchor, m_DownLoadoutInfo );
		m_LeftCardContainer = CreateCardContainer( m_LoadoutContainerAnchor, m_LeftLoadoutInfo );
		m_RightCardContainer = CreateCardContainer( m_LoadoutContainerAnchor, m_RightLoadoutInfo );
		
		// Array order matches the indices of m_SelectedLoadoutCardsAir and
		// m_SelectedLoadoutCardsGrind.
		m_LoadoutContainers = new CardContainer[] { m_UpCardContainer, m_DownCardContainer, m_LeftCardContainer, m_RightCardContainer };

		// Each slot's card is read from the controller's loadout for the current mode and shown in
		// Normal state.
		if( m_Mode == eMode.Air ) {
			m_SelectedLoadoutCardsAir[ 0 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.AirTricks, CardLoadoutController.LoadoutSlot.Up );
			m_SelectedLoadoutCardsAir[ 1 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.AirTricks, CardLoadoutController.LoadoutSlot.Down );
			m_SelectedLoadoutCardsAir[ 2 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.AirTricks, CardLoadoutController.LoadoutSlot.Left );
			m_SelectedLoadoutCardsAir[ 3 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.AirTricks, CardLoadoutController.LoadoutSlot.Right );
			
			m_UpCardContainer.ShowCard( m_SelectedLoadoutCardsAir[ 0 ], true, true, CardContainer.eState.Normal );
			m_DownCardContainer.ShowCard( m_SelectedLoadoutCardsAir[ 1 ], true, true, CardContainer.eState.Normal );
			m_LeftCardContainer.ShowCard( m_SelectedLoadoutCardsAir[ 2 ], true, true, CardContainer.eState.Normal );
			m_RightCardContainer.ShowCard( m_SelectedLoadoutCardsAir[ 3 ], true, true, CardContainer.eState.Normal );
		}
		else if( m_Mode == eMode.Grind ) {
			m_SelectedLoadoutCardsGrind[ 0 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.GrindTricks, CardLoadoutController.LoadoutSlot.Up );
			m_SelectedLoadoutCardsGrind[ 1 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.GrindTricks, CardLoadoutController.LoadoutSlot.Down );
			m_SelectedLoadoutCardsGrind[ 2 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.GrindTricks, CardLoadoutController.LoadoutSlot.Left );
			m_SelectedLoadoutCardsGrind[ 3 ] = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardInSlot( SingletonMonoBehaviour<CardLoadoutController>.Instance.Loadouts.GrindTricks, CardLoadoutController.LoadoutSlot.Right );
			
			m_UpCardContainer.ShowCard( m_SelectedLoadoutCardsGrind[ 0 ], true, true, CardContainer.eState.Normal );
			m_DownCardContainer.ShowCard( m_SelectedLoadoutCardsGrind[ 1 ], true, true, CardContainer.eState.Normal );
			m_LeftCardContainer.ShowCard( m_SelectedLoadoutCardsGrind[ 2 ], true, true, CardContainer.eState.Normal );
			m_RightCardContainer.ShowCard( m_SelectedLoadoutCardsGrind[ 3 ], true, true, CardContainer.eState.Normal );
		}

		// Force the correct size
		m_ScaleFactor = UICamera.mainCamera.aspect < 1.6f ? m_TabletAspectScaleLoadout : m_PhoneAspectScaleLoadout;
		// After this, m_ScaleFactor holds the loadout scale rather than the scroll scale;
		// InstantiateScrollViewCards recomputes it before use.
		m_LoadoutContainer.transform.localScale = Vector3.one * m_ScaleFactor;
	}

	/// <summary>
	/// Copies and clears the queue before processing, so definitions queued during the loop wait
	/// for the next frame. Every container holding a queued definition, unowned ones included, has
	/// its overlay refreshed, and an Unowned container becomes Normal once CardManager reports the
	/// card as owned.
	/// </summary>
	public void UpdateModifiedCards() {
		if (m_PendingNotificationCardDefs.Count > 0) {
			List<CardDefinition> cardsToUpdate = new List<CardDefinition>(m_PendingNotificationCardDefs);

			m_PendingNotificationCardDefs.Clear();

			var cards = GetAllCardsInTable(true);

			for (int i = 0; i < cardsToUpdate.Count; i++) {
				// ToList runs the filter right away, while i still points at this definition.
				cards.Where(card => card.CardDefinition == cardsToUpdate[i]).ToList().ForEach((card) => {
					if (card.State == CardContainer.eState.Unowned && SingletonMonoBehaviour<CardManager>.Instance.IsOwned(card.CardDefinition)) {
						card.State = CardContainer.eState.Normal;
					}

					card.UpdateOverlay();
				});
			}
		}
	}

	/// <summary>
	/// Serializable so each slot's placeholder can be set in the inspector.
	/// </summary>
	[Serializable]
	private sealed class LoadoutInfo {
		public Transform PlaceholderPosition;
	}
	/// <summary>
	/// Walks the children from last to first and detaches each one before Destroy; Destroy is
	/// deferred to the end of the frame, so a child left attached would still be counted by the
	/// grid.
	/// </summary>
	void DestroyGridContents( UIGrid grid ) {
		for( int i = grid.transform.childCount - 1; i >= 0; i-- ) {
			Transform child = grid.transform.GetChild( i );

			if( child ) {
				child.SetParent(null);
				Destroy( child.gameObject );
			}
		}
	}
	/// <summary>
	/// Creates one small container per definition under the grid, wires its events, shows it as
	/// Normal or Unowned according to CardManager ownership, and appends it to scripts.
	/// </summary>
	void InstantiateScrollViewCards( UIGrid grid, List<TrickCardDefinition> cards, ref List<CardContainer> scripts ) {
		m_ScaleFactor = UICamera.mainCamera.aspect < 1.6f ? m_TabletAspectScaleScroll : m_PhoneAspectScaleScroll;

		for( int i = 0; i < cards.Count; i++ ) {
			// A card already present in either loadout array still gets a container, but the
			// container is deactivated, so the card shows only in its slot.
			bool isCardInLoadout = m_SelectedLoadoutCardsAir.Contains( cards[ i ] ) || m_SelectedLoadoutCardsGrind.Contains( cards[ i ] );
			// hideCard is true when the card is in no loadout, and is passed straight to
			// SetActive.
			bool hideCard = !isCardInLoadout;

			GameObject obj = Instantiate( m_SmallCardContainerPrefab );
			
			Generic.ObjectAttach( obj.transform, grid.transform );
			
			obj.transform.localScale = Vector3.one * m_ScaleFactor;

			CardContainer script = obj.GetComponentInChildren<CardContainer>();

			AddContainerListeners( script );

			eLoadoutCategory category = cards[ i ].LoadoutCategory;
			// Only Air and Grind cards are shown with isTrick set; base cards pass false.
			bool isTrick = ( category == eLoadoutCategory.Grind || category == eLoadoutCategory.Air );

			script.ShowCard( cards[ i ], isTrick, false, SingletonMonoBehaviour<CardManager>.Instance.IsOwned( cards[ i ] ) ? CardContainer.eState.Normal : CardContainer.eState.Unowned );
			scripts.Add( script );
			
			obj.SetActive( hideCard );
			// Points the card's drag handler at the inventory scroll view, so dragging a card
			// scrolls the list.
			script.GetComponent<UISwipeMenuDragScrollView>().m_ScrollView = m_InventoryScrollView.GetComponent<UIScrollView>();
		}

		grid.Reposition();
	}
	/// <summary>
	/// Every container, in a slot or in the inventory, forwards taps, use-button taps and upgrades
	/// to this panel.
	/// </summary>
	void AddContainerListeners(CardContainer item) {
		item.OnTappedCard += TappedCard;
		item.OnTappedUse += TappedUse;
		item.OnCardUpgraded += OnCardUpgraded;
	}
	/// <summary>
	/// Destroys the four slot containers and clears every cached reference; safe to call before the
	/// first build, when the array is still null.
	/// </summary>
	void RemoveLoadoutTricks() {
		if( m_LoadoutContainers != null ) {
			for( int i = 0; i < m_LoadoutContainers.Length; i++ ) {
				if( m_LoadoutContainers[ i ] ) {
					Destroy( m_LoadoutContainers[ i ].gameObject );
				}
			}

			m_LoadoutContainers = null;
		}

		m_UpCardContainer = m_DownCardContainer = m_LeftCardContainer = m_RightCardContainer = null;
	}
	/// <summary>
	/// Clones the prefab's CardContainer and parents it to the slot's placeholder; no scale or
	/// drag-scroll hookup is set here, unlike inventory cards.
	/// </summary>
	CardContainer CreateCardContainer( Transform parent, LoadoutInfo info ) {
		CardContainer newLoadoutContainer = (CardContainer)Instantiate( m_SmallCardContainerPrefab.GetComponent<CardContainer>() );
		AddContainerListeners(newLoadoutContainer );
		Generic.ObjectAttach( newLoadoutContainer.transform, info.PlaceholderPosition );
		return newLoadoutContainer;
	}
	//
	// Card Loadout states
	//
	void SetState( StateBase state ) {
		// The old state ends before the new one begins, so MoveState's rebuild in OnEndState runs
		// before the next state's OnBeginState.
		if( m_State != null ) {
			m_State.EndState();
			m_State = null;
		}

		if( state != null ) {
			m_State = state;
			m_State.BeginState( this );
		}
	}
	/// <summary>
	/// Loadout containers come first, then inventory ones; passing false removes Unowned inventory
	/// cards but never loadout containers. Both arrays must already be built, because Concat throws
	/// on null.
	/// </summary>
	internal IEnumerable<CardContainer> GetAllCardsInTable( bool includeSpecialCards ) {
		if( includeSpecialCards == true ) {
			return m_LoadoutContainers.Concat( m_CardContainers );
		}
		else {
			return m_LoadoutContainers.Concat( m_CardContainers.Where( card => card.State != CardContainer.eState.Unowned ) );
		}
	}
	/// <summary>
	/// Refreshes the overlay of every owned container with the same definition, since one card can
	/// sit both in a slot and in the list, then restarts SelectState with the upgraded container
	/// selected again.
	/// </summary>
	void OnCardUpgraded( CardContainer container ) {
		foreach( var card in GetAllCardsInTable( false ) ) {
			if( card.CardDefinition == container.CardDefinition ) {
				card.UpdateOverlay();
			}
		}

		SetState( new SelectState( container ));
	}
	void TappedCard( CardContainer container ) {
		m_State.OnTappedCard( container );
		// The select sound plays after the state has handled the tap.
		m_CardSelectSound.Play(null);
	}
	void TappedUse( CardContainer container ) {
		m_State.OnTappedCardUse( container );
	}
	
	/// <summary>
	/// If src's card already sits in a slot, dst's card is assigned to that slot; otherwise src's
	/// card goes to dst's slot. For example, with the selected card in Up and the tapped card in
	/// Left, Left's card is assigned to Up. Only the controller changes here, and the caller
	/// rebuilds the containers.
	/// </summary>
	void SwapCards( CardContainer src, CardContainer dst ) {
		TrickCardDefinition srcTC = src.CardDefinition;
		TrickCardDefinition dstTC = dst.CardDefinition;

		CardLoadoutController.LoadoutSlot otherSlot = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardSlot( src.CardDefinition );
		CardLoadoutController.LoadoutSlot selectedSlot = SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardSlot( dst.CardDefinition );

		m_CardSwapSound.Play(null);

		if( otherSlot != CardLoadoutController.LoadoutSlot.None ) {
			SingletonMonoBehaviour<CardLoadoutController>.Instance.AssignTrickCardToLoadoutSlot( dst.CardDefinition, otherSlot );
		}
		else {
			SingletonMonoBehaviour<CardLoadoutController>.Instance.AssignTrickCardToLoadoutSlot( src.CardDefinition, selectedSlot );
		}

		m_MainTricks.Reposition();
	}

	/// <summary>
	/// Disables both containers and swaps their positions as time counts down from 2; when time
	/// reaches 0 or below, the curve gives 0, leaving src at dst's old position and dst at src's.
	/// </summary>
	IEnumerator Move( CardContainer src, CardContainer dst ) {
		src.State = CardContainer.eState.Disabled;
		dst.State = CardContainer.eState.Disabled;

		// Animate
		AnimationCurve curve = AnimationCurve.EaseInOut( 0, 0, 1, 1 );
		float time = 2.0f;

		Vector3 start = src.transform.position;
		Vector3 end = dst.transform.position;

		while( time > 0 ) {
			time -= Time.deltaTime;
			src.transform.position = Vector3.Lerp( end, start, curve.Evaluate( time ) );
			dst.transform.position = Vector3.Lerp( start, end, curve.Evaluate( time ) );
			yield return null;
		}

		// Ending the move state this way triggers MoveState.OnEndState, which rebuilds the
		// loadout.
		SetState( new SelectState() );
	}
	/// <summary>
	/// BeginState binds the owning panel before OnBeginState runs, so subclasses can use
	/// m_CardLoadout there but not in their constructors.
	/// </summary>
	public abstract class StateBase {
		protected CardLoadoutPanel m_CardLoadout { get; private set; }
		public virtual void Update() {
		}
		public void BeginState( CardLoadoutPanel cardLoadout ) {
			SetCompany( cardLoadout );
			OnBeginState();
		}
		public void EndState() {
			OnEndState();
		}
		public virtual void OnTappedCard(CardContainer cardContainer) {
		}
		public virtual void OnTappedCardUse(CardContainer cardContainer) {
		}
		public abstract void OnBeginState();
		public abstract void OnEndState();
		public virtual void OnLoadoutTypeChanged() {}
		private void SetCompany( CardLoadoutPanel cardLoadout ) {
			m_CardLoadout = cardLoadout;
		}
	}
	public class SelectState : StateBase {
		/// <summary>
		/// A container passed here is tapped as soon as the state begins, which re-selects a card
		/// after a state change.
		/// </summary>
		public SelectState(CardContainer container = null) {
			m_SelectButtonPressed = container;
		}
		CardContainer m_SelectedContainer;
		CardContainer m_SelectButtonPressed;

		// Set up the UI to use this state
		public override void OnBeginState() {
			// Resets every owned container to Normal, clearing highlights and disables left by a
			// previous state.
			var allCards = m_CardLoadout.GetAllCardsInTable(false);

			foreach (CardContainer card in allCards) {
				card.State = CardContainer.eState.Normal;
			}

			if (m_SelectButtonPressed != null) {
				OnTappedCard(m_SelectButtonPressed);
				m_SelectButtonPressed = null;
			}
		}
		// Resore anything in obtained in the BeginState
		public override void OnEndState() {
		}
		// Handle tapping on a card
		public override void OnTappedCard(CardContainer cardContainer) {
			// Ignore the new card if it's already happens to be selected
			if (cardContainer != m_SelectedContainer) {
				// Reset the old card by canceling
				if (m_SelectedContainer) {
					m_SelectedContainer.HideButtons();
					m_SelectedContainer.State = CardContainer.eState.Normal;
					m_SelectedContainer = null;
				}

				// Set state on new
				m_SelectedContainer = cardContainer;

				// Get the new selected card def
				TrickCardDefinition cardDef = m_SelectedContainer.CardDefinition;

				// Show the buttons and highlight the card
				m_SelectedContainer.ShowButtons();
				m_SelectedContainer.State = CardContainer.eState.Highlighted;

				// Calls the panel's private TrickCardDefinition overload, which only writes a log
				// line.
				m_CardLoadout.TappedCard(cardDef);
			}
		}
		// Handle tapping on a card's use button
		public override void OnTappedCardUse(CardContainer container) {
			// The swap is built from m_SelectedContainer, not from the container passed in, so an
			// earlier tap must have selected a card.
			TrickCardDefinition cardDef = container.CardDefinition;

			m_SelectedContainer.HideButtons();
			m_SelectedContainer.State = CardContainer.eState.Highlighted;

			// Switch to the swap state.
			m_CardLoadout.SetState( new SwapState( m_SelectedContainer ));
		}
	}
	public class MoveState : StateBase {
		public CardContainer m_SrcCard;
		public CardContainer m_DestCard;

		public MoveState( CardContainer src, CardContainer dest ) {
			m_SrcCard = src;
			m_DestCard = dest;
		}

		public override void OnBeginState() {
			// Move finishes by setting a new SelectState, which ends this state.
			m_CardLoadout.StartCoroutine( m_CardLoadout.Move( m_SrcCard, m_DestCard ) );
		}

		public override void OnEndState() {
			m_CardLoadout.InitializeLoadout();
		}
	}
	public class SwapState : StateBase {
		public delegate void Success( CardContainer first, CardContainer second );

		CardContainer m_SelectedCard;
		CardContainer[] m_Containers;

		public SwapState( CardContainer container ) {
			m_SelectedCard = container;
		}
		public override void OnBeginState() {
			Debug.Log( FancyDebug.ColoredFormat( "SwapState", "orange", 14, true ) );

			// Takes a snapshot of the owned containers when the swap begins.
			m_Containers = m_CardLoadout.GetAllCardsInTable( false ).ToArray();

			var swappable = m_Containers.Where( container => IsSwappable( container ) ).ToArray();

			// All buttons are hidden; the selected card stays Normal, valid targets are
			// Highlighted and every other container is Disabled.
			foreach( CardContainer container in m_Containers ) {
				container.HideButtons();

				if( container == m_SelectedCard ) {
					container.State = CardContainer.eState.Normal;
				}
				else if( swappable.Contains( container )) {
					container.State = CardContainer.eState.Highlighted;
				}
				else {
					container.State = CardContainer.eState.Disabled;
				}
			}
		}
		public override void OnEndState() {
			foreach( CardContainer container in m_CardLoadout.GetAllCardsInTable( false ) ) {
				container.State = CardContainer.eState.Normal;
			}
		}
		/// <summary>
		/// A target must hold a different definition of the same loadout category and be one of the
		/// four slot containers. For example, with an Air card selected, an Air card in Left is
		/// swappable but a Grind card in Up is not.
		/// </summary>
		public bool IsSwappable( CardContainer candidate ) {
			if( candidate.CardDefinition == m_SelectedCard.CardDefinition ) {
				return false;
			}

			TrickCardDefinition trickCardA = candidate.CardDefinition;
			TrickCardDefinition trickCardB = m_SelectedCard.CardDefinition;

			if( trickCardA.LoadoutCategory != trickCardB.LoadoutCategory ) {
				return false;
			}

			return m_CardLoadout.m_LoadoutContainers.Contains( candidate );
		}
		public override void OnTappedCard( CardContainer container ) {
			if( IsSwappable( container ) ) {
				// The new SelectState begins on the old containers, and both tables are then
				// rebuilt from the controller's updated slots.
				m_CardLoadout.SwapCards( m_SelectedCard, container );

				CardContainer next = m_CardLoadout.m_LoadoutContainers.Where( card => card.CardDefinition != null && card.CardDefinition.Equals( m_SelectedCard.CardDefinition ) ).FirstOrDefault();

				if (!next) {
					next = m_SelectedCard;
				}

				m_CardLoadout.SetState( new SelectState( container ));

				m_CardLoadout.InitializeLoadout();
				m_CardLoadout.InitializeScrollViewCards();
			}
			else {
				// A tap on a container that cannot be swapped cancels the swap and selects the
				// tapped card instead.
				m_CardLoadout.SetState( new SelectState( container ));
			}
		}
		/// <summary>
		/// A mode change cancels a swap in progress, since the new tables hold other categories.
		/// </summary>
		public override void OnLoadoutTypeChanged() {
			m_CardLoadout.SetState( new SelectState());
		}
		public override void Update() {
			base.Update();
		}
	}

	void TappedCard(TrickCardDefinition cardDef) {
		MoonBugHelper.Log("Tapped card - ", null, false);
	}
	public void SwitchToAirTricks() {
		SetMode(eMode.Air );
	}
	public void SwitchToGrindTricks() {
		SetMode(eMode.Grind );
	}
	/// <summary>
	/// Ignores a repeat of the current mode and any value other than Grind or Air. Snaps the view
	/// to the main tricks label, switches mode, and lets the current state react after the tables
	/// are rebuilt.
	/// </summary>
	void SetMode(eMode mode) {
		if( m_Mode == mode ) {
			return;
		}

		if (mode != eMode.Grind && mode != eMode.Air) {
			return;
		}

		SnapScroll( m_MainTricksLabel.transform );

		m_Mode = mode;
		// The loadout and the scroll view are both rebuilt for the new mode.
		InitializeTables();
		m_State.OnLoadoutTypeChanged();
	}
	public enum eMode {
		Grind,
		Air
	}
	/// <summary>
	/// The numeric values run Up, Right, Down, Left, which differs from the Up, Down, Left, Right
	/// order of m_LoadoutContainers; HideCard and RevealCard match slots by name, not by value.
	/// </summary>
	public enum eCardSlot {
		Up = 0,
		Right = 1,
		Down = 2,
		Left = 3
	}
	/// <summary>
	/// Deactivates the chosen slot's container; does nothing while the loadout is not built.
	/// </summary>
	public void HideCard(eCardSlot cardSlot) {
		CardContainer cardContainer = null;
		
		switch (cardSlot) {
			case eCardSlot.Up:
				cardContainer = m_UpCardContainer;
				break;
			case eCardSlot.Right:
				cardContainer = m_RightCardContainer;
				break;
			case eCardSlot.Down:
				cardContainer = m_DownCardContainer;
				break;
			case eCardSlot.Left:
				cardContainer = m_LeftCardContainer;
				break;
		}

		if (cardContainer) {
			cardContainer.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Reactivates the chosen slot's container and plays its reveal effects; does nothing while the
	/// loadout is not built.
	/// </summary>
	public void RevealCard(eCardSlot cardSlot) {
		CardContainer cardContainer = null;
		
		switch (cardSlot) {
			case eCardSlot.Up:
				cardContainer = m_UpCardContainer;
				break;
			case eCardSlot.Right:
				cardContainer = m_RightCardContainer;
				break;
			case eCardSlot.Down:
				cardContainer = m_DownCardContainer;
				break;
			case eCardSlot.Left:
				cardContainer = m_LeftCardContainer;
				break;
		}

		if (cardContainer) {
			cardContainer.gameObject.SetActive(true);
			cardContainer.TriggerRevealEffects();
		}
	}
	/// <summary>
	/// Enables centring for this snap only, and onFinished turns it off again; does nothing when
	/// the table has no UICenterOnChildOffset.
	/// </summary>
	void SnapScroll( Transform targetView ) {
		if( m_CenterOnChildOffset ) {
			m_CenterOnChildOffset.enabled = true;
			m_CenterOnChildOffset.onFinished = OnScrollPositionFinished;
			m_CenterOnChildOffset.CenterOn( targetView, 0f, m_LabelSnapOffset );
		}
	}
	private void OnScrollPositionFinished() {
		m_CenterOnChildOffset.enabled = false;
	}

	/// <summary>
	/// Queues each definition once, ignoring newTotal; UpdateModifiedCards drains the queue.
	/// </summary>
	void OnCardItemAdd( CardDefinition cardDef, int newTotal ) {
		if (!m_PendingNotificationCardDefs.Contains( cardDef )) {
			m_PendingNotificationCardDefs.Add( cardDef );
		}
	}
	/// <summary>
	/// Uses the same queue as additions, so a removal refreshes the containers the same way.
	/// </summary>
	void OnCardItemRemove( CardDefinition cardDef, int newTotal ) {
		if (!m_PendingNotificationCardDefs.Contains( cardDef )) {
			m_PendingNotificationCardDefs.Add( cardDef );
		}
	}
}
