/*
 * Plays the card pack opening sequence. Callers queue packs with PrepareCardsForDisplay, and
 * TryShowNextPackInQueue takes one, sets the pack sprite, reorders its cards and starts the
 * animator. Clicks switch the animator between its reveal states until DropCard has counted every
 * card. DropCard fills the info panel, adds a summary entry and raises OnRevealCard for each card,
 * and once all are counted a click shows the summary. HideMenu resets the UI and the animator,
 * then runs the collected close callbacks and the screen callback once each.
 */
using FFAchievements;
using SelnoRelClient.Store.Core;
using System.Collections.Generic;

public class OpenCardPackScreen : UISingletonScreen<OpenCardPackScreen>
{
	private bool m_CanClick = false;
	/// <summary>
	/// Index of the next card DropCard shows, which is also the number already added to the
	/// summary; it drives the badge and decides when the reveal ends.
	/// </summary>
	private int m_SummaryCardCount = 0;
	private List<CardDefinitionQuantity> m_CardPack;

	/// <summary>
	/// Close callbacks combined across every pack shown since the screen was last hidden; HideMenu
	/// runs them and then clears them.
	/// </summary>
	private System.Action<UIScreen> m_OnComplete;

	/// <summary>
	/// Each call to TryShowNextPackInQueue replaces this callback, even when the queue turns out to
	/// be empty.
	/// </summary>
	private System.Action m_OnScreenComplete;

	[UnityEngine.SerializeField] private UnityEngine.GameObject m_SummaryCardPrefab;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_IndividualCardInfoPrefab;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_IndividualCardInfoContainer;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_CardCountBadgeRoot;
	[UnityEngine.SerializeField] private UILabel m_CardCountBadgeLabel;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_CardPackLocation1;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_CardPackLocation2;
	[UnityEngine.SerializeField] private UnityEngine.GameObject m_CardPackSummaryRoot;
	[UnityEngine.SerializeField] private UISprite m_CardPackSprite;
	[UnityEngine.SerializeField] private UIGrid m_CardPackSummaryGrid;
	[UnityEngine.SerializeField] private TweenAlpha m_WhiteFlasher;
	[UnityEngine.SerializeField] private FFPooledAudio.FFAudioPool m_AudioPool;

	private UnityEngine.GameObject[] m_ParticlesFullscreen;

	[UnityEngine.SerializeField] private UnityEngine.Animator m_SequenceAnimator;

	[UnityEngine.SerializeField] private IndividualCardInfo m_CardInfo;

	public delegate void RevealCard(CardDefinitionQuantity card);

	public event RevealCard OnRevealCard;

	/// <summary>
	/// Packs waiting to be shown, in the order PrepareCardsForDisplay received them.
	/// </summary>
	Queue<CardPackOpeningEvent> m_OpeningEventQueue = new Queue<CardPackOpeningEvent>();

	public class CardPackOpeningEvent
	{
		public StoreItem StoreItem;

		public List<CardDefinitionQuantity> CardPack;
		public System.Action<UIScreen> OnCompleteAction;
	}

	public override void Start()
	{
		base.Start();

		MoonBug.AddFunction(-1, "Open Card Pack", delegate
		{
			UnityEngine.Debug.LogWarning("Opening card packs does not add them to inventory for the time being");
			SingletonMonoBehaviour<CardManager>.Instance.GetNextCardPack(3, true, null);
		});

		MoonBug.AddFunction(-1, "Skip Card Reveal", delegate
		{
			UnityEngine.Debug.Log("Skipping Card Reveal");
			TryShowNextPackInQueue();
		});

		MoonBug.AddFunction(-1, "Next Card Pack", delegate
		{
			TryShowNextPackInQueue();
		});

		// The exit event of the animator state behaviour turns clicking back on once the opening
		// state ends.
		m_SequenceAnimator.GetBehaviour<CardPackOpeningBehaviour>().OnStateExitEvent += OnCardOpenAnimationStateComplete;
	}

	protected override string m_ScreenName => name;

	protected override void BackButton()
	{
		MoonBug.Log("Card Screen: Back pressed", UnityEngine.Application.isEditor);
	}

	public void PrepareCardsForDisplay(StoreItem storeItem, List<CardDefinitionQuantity> cardPack, System.Action<UIScreen> onClose)
	{
		// Store this for later
		m_OpeningEventQueue.Enqueue(new CardPackOpeningEvent { StoreItem = storeItem, CardPack = cardPack, OnCompleteAction = onClose });
	}

	public bool TryShowNextPackInQueue(bool instantAppear = false, System.Action onComplete = null)
	{
		m_OnScreenComplete = onComplete;

		// An empty queue leaves the current pack as it is and returns false, but the onComplete
		// stored above still runs on the next HideMenu.
		var nextPack = m_OpeningEventQueue.Count > 0 ? m_OpeningEventQueue.Dequeue() : null;

		if (nextPack != null)
		{
			m_CardPack = nextPack.CardPack;

			// A card template for the pack's store item is created under the pack sprite only to
			// copy its sprite name, and is then hidden.
			CardTemplate tmpCardTemplate = SingletonMonoBehaviour<CardManager>.Instance.InstantiateCardTemplate(SingletonMonoBehaviour<CardManager>.Instance.FindCardByStoreItemId(nextPack.StoreItem.ItemId), true);
			Generic.ObjectAttach(tmpCardTemplate.transform, m_CardPackSprite.transform);
			m_CardPackSprite.spriteName = tmpCardTemplate.GetComponentInChildren<UISprite>(true).spriteName;
			tmpCardTemplate.gameObject.SetActive(false);

			// move all the currency cards to the front
			for (int i = 0; i < m_CardPack.Count; i++)
			{
				// The list is reordered in place, so the caller's list changes too. Each currency
				// card is moved to index 0: [A, C1, B, C2] becomes [C1, A, B, C2] and then [C2,
				// C1, A, B], so the currency cards end up in reverse order.
				var cardDefinitionQuantity = m_CardPack[i];
				if (m_CardPack[i].Card.Category == CardDefinition.CardCategory.Currency)
				{
					m_CardPack.RemoveAt(i);
					m_CardPack.Insert(0, cardDefinitionQuantity);
				}
			}

			// Close callbacks build up across queued packs until the screen is hidden.
			// Combining them with += keeps every earlier pack's callback.
			if (m_OnComplete == null)
			{
				m_OnComplete = nextPack.OnCompleteAction;
			}
			else if (nextPack.OnCompleteAction != null)
			{
				m_OnComplete += nextPack.OnCompleteAction;
			}

			// With instantAppear the sequence restarts directly and base.ShowMenu is not called.
			if (instantAppear)
			{
				OpenPack();
			}
			else
			{
				ShowMenu();
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	public override void ShowMenu()
	{
		base.ShowMenu();

		// The pack is null when ShowMenu is called without a dequeued pack, or after HideMenu has
		// cleared it.
		if (m_CardPack == null)
		{
			UnityEngine.Debug.LogError("Opening UI without setting the card pack");
			HideMenu();
			return;
		}

		OpenPack();

	}

	public override void HideMenu()
	{

		// This guard stops the callbacks from running twice when HideMenu is called on a screen
		// that is already hidden.
		if (!IsScreenActive)
		{
			DebugUtil.LogError("Trying to deactivate the Open Card Pack Screen while its inactive");
			return;
		}

		m_CanClick = false;
		// Clearing the pack makes a later ShowMenu that skips TryShowNextPackInQueue fail its null
		// check and hide again.
		m_CardPack = null;

		base.HideMenu();

		// reset the component state
		m_IndividualCardInfoContainer.SetActive(true);
		m_CardPackSummaryRoot.SetActive(false);
		m_CardCountBadgeRoot.SetActive(true);

		m_SequenceAnimator.SetTrigger("Reset");

		if (m_OnComplete != null)
		{
			// Each field is cleared before its callback runs, so a callback that shows the next
			// pack starts a fresh chain instead of rerunning these callbacks.
			var onCloseAction = m_OnComplete;
			m_OnComplete = null;
			onCloseAction(this);
		}

		// invoke callback
		if (m_OnScreenComplete != null)
		{
			var onCompleteAction = m_OnScreenComplete;
			m_OnScreenComplete = null;
			onCompleteAction();
		}
	}

	void OpenPack()
	{
		// Summary entries left from a previous pack are removed before counting starts again.
		NGUITools.DestroyChildren(m_CardPackSummaryGrid.transform);

		ResetCardCount();

		m_SequenceAnimator.SetBool("Reveal", true);
		m_SequenceAnimator.SetTrigger("FirstReveal");
	}

	public void OnClick()
	{
		// Clicks do nothing while the summary is open; once every card has been dropped,
		// RevealOrRevealNextCard returns false and the summary opens.
		if (!m_CardPackSummaryRoot.activeSelf)
		{
			if (!RevealOrRevealNextCard())
			{
				ShowSummary();
			}
		}
	}

	void ResetCardCount()
	{
		m_SummaryCardCount = 0;
		// The badge shows Count - 1 - dropped cards, so a five-card pack starts at 4 and reads 0
		// when the fifth card drops.
		m_CardCountBadgeLabel.text = (m_CardPack.Count - 1 - m_SummaryCardCount).ToString();
	}

	void DropCard()
	{
		// Calls after the last card, or while the screen is hidden, are ignored, so the index
		// never runs past the end of the pack.
		if (!IsScreenActive || (m_SummaryCardCount >= m_CardPack.Count))
		{
			return;
		}

		m_CanClick = true;

		if (m_CardCountBadgeLabel != null)
		{
			m_CardCountBadgeLabel.text = (m_CardPack.Count - 1 - m_SummaryCardCount).ToString();
		}

		string reviewText = "XP: " + m_CardPack[m_SummaryCardCount].Quantity;
		string descriptionText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_CardPack[m_SummaryCardCount].Card.CardText);

		// A card counts as new when the card manager reports upgrade level 0 and an upgrade
		// quantity equal to this card's quantity.
		var newCard = SingletonMonoBehaviour<CardManager>.Instance.InventoryUpgradeLevel(m_CardPack[m_SummaryCardCount].Card) == 0 && SingletonMonoBehaviour<CardManager>.Instance.UpgradeQuantity(m_CardPack[m_SummaryCardCount].Card) == m_CardPack[m_SummaryCardCount].Quantity;
		if (m_CardPack[m_SummaryCardCount].Card.Category == CardDefinition.CardCategory.Currency)
		{
			// currency is always not new
			newCard = false;
		}

		m_CardInfo.Populate(m_CardPack[m_SummaryCardCount], newCard);

		UnityEngine.GameObject summaryItem = NGUITools.AddChild(m_CardPackSummaryGrid.gameObject, m_SummaryCardPrefab);
		Generic.ForceLayer(summaryItem, m_CardPackSummaryGrid.gameObject.layer);

		summaryItem.SetActive(true);

		var summaryCard = summaryItem.GetComponent<SummaryCard>();
		summaryCard.Initialise(m_CardPack[m_SummaryCardCount], newCard);
		// Listeners such as OpenCardRarityAchievement receive every dropped card in pack order.
		OnRevealCard?.Invoke(m_CardPack[m_SummaryCardCount]);

		// The index is incremented last so that every lookup above refers to the same card.
		m_SummaryCardCount++;
	}

	bool RevealOrRevealNextCard()
	{
		// Returns false when no pack is set or every card has been dropped; otherwise it flips the
		// Reveal bool and fires EndReveal or BeginReveal to match.
		if (m_CardPack != null && m_SummaryCardCount < m_CardPack.Count)
		{
			if (m_SequenceAnimator.GetBool("Reveal"))
			{
				m_SequenceAnimator.SetBool("Reveal", false);
				m_SequenceAnimator.SetTrigger("EndReveal");
				m_CanClick = true;
			}
			else
			{
				m_SequenceAnimator.SetBool("Reveal", true);
				m_SequenceAnimator.SetTrigger("BeginReveal");
			}

			return true;
		}
		else
		{
			return false;
		}
	}

	void AnimationCallbackCardRevealComplete()
	{
		// Toggles the animator again without waiting for a click.
		RevealOrRevealNextCard();

	}

	void OnCardOpenAnimationStateComplete()
	{
		m_CanClick = true;
	}

	void ShowSummary()
	{
		m_SequenceAnimator.SetTrigger("ShowSummary");

		m_CardPackSummaryRoot.SetActive(true);

		m_CardPackSummaryGrid.Reposition();

		// Each signature trick card opens its own popup, so a pack with two of them makes two
		// calls.
		for (int i = 0; i < m_CardPack.Count; i++)
		{
			TrickCardDefinition trickCard = m_CardPack[i].Card as TrickCardDefinition;

			if (trickCard && trickCard.Signature)
			{
				UISingletonScreen<NewSignatureCardPopup>.Instance.ShowNewSignatureCardPopup(trickCard);
			}
		}
	}

	public void TriggerSound(string triggerSoundEvent)
	{
		// A missing pool or an unknown sound event is ignored without any message.
		if (m_AudioPool != null && m_AudioPool.ContainsSound(triggerSoundEvent))
		{
			m_AudioPool[triggerSoundEvent].PlayClip();
		}
	}
}
