/*
 * Drives the competition menu panel, which shows the live or a debug-picked track level, spends a
 * ticket to start play, and opens the ticket, store and settings screens. A debug index walks the
 * client data's competition track level paths, and -1 stands for the live competition.
 * OnCompetitionDidChange turns that index into track level data and OnDebugLevelUpdate shows it;
 * both run on screen push and on each index change, and the label also refreshes every focused
 * frame. StartGame blocks clicks and flags the transition, then a delayed Invoke hands over to the
 * front-end state. OnParentScreenPushed clears that state when the panel is shown again.
 */
using UnityEngine;
using System.Linq;
using Competitions;
using FFTutorial;
using GameStates;

public class CompetitionPanel : MainMenuPanelController
{
	[SerializeField]
	[UILocalisation]
	private string m_TrainingPanelDisplayNameId = null;

	[SerializeField] private UILabel m_LevelSelectLevelName = null;

	[SerializeField] private TweenGroupController StartGameTransition = null;
	[SerializeField] private GameObject m_DebugLevelSelect = null;
	[SerializeField] private GameObject m_DebugLoadLevelButton = null;

	[SerializeField] private FFPooledAudio.FFSoundMarker m_ErrorSound = null;
	[SerializeField] private FFPooledAudio.FFSoundMarker m_StartGameSound = null;

	[SerializeField] private UICompetitionHud m_CompetitionHud = null;
	[SerializeField] private UIMoreTicketsButton m_MoreTicketsButton = null;
	[SerializeField] private GameObject m_ClickBlocker = null;




	private TrackLevelData m_DebugTrackLevelData = null;
	private bool m_NeedCreateLevelObjectives = false;
	private TweenGroupController m_PlayFinishedTransition = null;

	private bool m_IsTransitioningOut = false;
	public bool IsTransitioningOut { get { return m_IsTransitioningOut; } }

	private int m_DebugTrackLevelIndex = -1;

	/// <summary>
	/// Uses the training name only when the tutorial flag exists and is true. A missing flag or
	/// false falls back to the base name.
	/// </summary>
	public override string PanelDisplayNameId
	{
		get
		{
			bool isTraining;
			if (TutorialFlagMgr.Instance.TryGetFlag(TutorialFlags.IsTraining, out isTraining))
			{
				if (isTraining)
				{
					return m_TrainingPanelDisplayNameId;
				}
			}
			return base.PanelDisplayNameId;
		}
	}

	public override bool AllowMessageManagerMessages
	{
		get { return true; }
	}

	public override string MessageManagerSpaceName { get { return "Competitions"; } }

	/// <summary>
	/// Both the begin and the loaded-from-save events route to the same handler, so either way of
	/// getting a competition raises the objectives flag.
	/// </summary>
	public void Start()
	{
		m_DebugLevelSelect.SetActive(false);
		CompetitionController.Instance.OnCompetitionDidBegin += OnCompetitionDidBegin;
		CompetitionController.Instance.OnCompetitionLoadedFromSave += OnCompetitionDidBegin;
	}
	
	public override void OnParentScreenPushed()
	{
		base.OnParentScreenPushed();
		// Removes any leftover play-finished animation child before the panel is reused.
		Transform anim = Transform_FindInChildren.FindInChildren(transform, "PlayFinishedAnim");
		if (anim)
		{
			GameObject.Destroy(anim.gameObject);
		}
		// Resolves the track level data first, because OnDebugLevelUpdate reads
		// m_DebugTrackLevelData and does nothing while it is null.
		OnCompetitionDidChange();
		OnDebugLevelUpdate();
		m_CompetitionHud.Initialise(CompetitionController.Instance.CurrentCompetition);
		// Undoes what StartGame set, so the panel takes input and updates the tickets button
		// again.
		m_IsTransitioningOut = false;
		StartGameTransition.Reset();
		m_ClickBlocker.SetActive(false);
	}
	public override void OnParentScreenPopped()
	{
		base.OnParentScreenPopped();
		
	}
	void OnCompetitionDidBegin(CompetitionInstance competition)
	{
		m_NeedCreateLevelObjectives = true;
	}

	// Called from menu transition
	private void StartMenuTransitionOut()
	{
		SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<FrontEndState>().PlayLevel(null);
	}

	public void IncrementLevel()
	{
		OnLevelChanged(1);
	}
	public void DecrementLevel()
	{
		OnLevelChanged(-1);
	}

	/// <summary>
	/// Index -1 just force-expires the live competition. Any other index first queues a competition
	/// for the picked path as pending, so the next expiry check switches to it instead of making
	/// today's.
	/// </summary>
	public void OnLoadDebugLevelCallback()
	{
		if (m_DebugTrackLevelIndex == -1)
		{
			CompetitionController.Instance.EndCurrentCompetition();
		}
		else
		{
			CompetitionInstance competition = CompetitionController.Instance.CreateTodaysCompetition(CompetitionController.Instance.DataClient.AllCompetitionTracklevelPaths[m_DebugTrackLevelIndex], -1);
			CompetitionController.Instance.SetPendingCompetition(competition);
			CompetitionController.Instance.EndCurrentCompetition();
		}
	}

	/// <summary>
	/// Wraps the index through the range -1 to Length-1. With 3 paths, stepping up from 2 gives 3,
	/// which wraps to -1; stepping down from -1 gives -2, which wraps to 2.
	/// </summary>
	void OnLevelChanged(int offset)
	{
		if (offset > 0)
		{
			m_DebugTrackLevelIndex++;
			if (m_DebugTrackLevelIndex >= CompetitionController.Instance.DataClient.AllCompetitionTracklevelPaths.Length)
			{
				m_DebugTrackLevelIndex = -1;
			}
		}
		else
		{
			m_DebugTrackLevelIndex--;
			if (m_DebugTrackLevelIndex < -1)
			{
				m_DebugTrackLevelIndex = CompetitionController.Instance.DataClient.AllCompetitionTracklevelPaths.Length - 1;
			}
		}

		OnCompetitionDidChange();
		OnDebugLevelUpdate();
	}

	/// <summary>
	/// A debug index loads the track level asset from its path, and -1 uses the current
	/// competition's track level. The -1 case assumes a current competition exists.
	/// </summary>
	private void OnCompetitionDidChange()
	{
		if (m_DebugTrackLevelIndex != -1)
		{
			string path = CompetitionController.Instance.DataClient.AllCompetitionTracklevelPaths[m_DebugTrackLevelIndex];
			m_DebugTrackLevelData = SingletonMonoBehaviour<HybridAssetMgr>.Instance.LoadAsset<TrackLevelData>(path);
		}
		else
		{
			m_DebugTrackLevelData = CompetitionController.Instance.CurrentCompetition.TrackLevel;
		}
	}

	private void OnDebugLevelUpdate()
	{
		if (m_DebugTrackLevelData != null)
		{
			// The load button shows only when the picked level differs from the one the track
			// controller has loaded.
			m_DebugLoadLevelButton.SetActive(m_DebugTrackLevelData != SingletonMonoBehaviour<GameController>.Instance.TrackController.LoadedLevel);
			if (m_DebugTrackLevelIndex == -1)
			{
				m_LevelSelectLevelName.text = "Competition: " + m_DebugTrackLevelData.name;
			}
			else
			{
				m_LevelSelectLevelName.text = "Debug: (" + m_DebugTrackLevelIndex + ") " + m_DebugTrackLevelData.name;
			}
		}
	}

	public bool IsTrackLevelDebug()
	{
		return m_DebugTrackLevelIndex != -1;
	}


	void Update()
	{
		// Only the focused panel refreshes, so panels in the background do no per-frame work.
		if (!IsFocussedPanel)
		{
			return;
		}

		OnDebugLevelUpdate();
		// While transitioning out, the tickets button is left as it was, so it does not reappear
		// during the out tween.
		if (!m_IsTransitioningOut)
		{
			m_MoreTicketsButton.gameObject.SetActive(TicketController.Tickets < TicketController.MaxTickets);
		}
	}

	public void StartGame()
	{
		bool started = false;
		// Zero or fewer tickets plays the error sound and shows the no-tickets popup. Otherwise
		// one ticket is spent as the out tween starts.
		if (TicketController.Tickets <= 0)
		{
			if (m_ErrorSound != null) { m_ErrorSound.Play(null); }
			UISingletonScreen<NoTicketsPopup>.Instance.ShowMenu();
		}
		else
		{
			if (m_StartGameSound != null) { m_StartGameSound.Play(null); }
			StartGameTransition.PlayTweenGroupForward("Out", false);
			TicketController.Tickets -= 1;
			started = true;
		}

		if (started)
		{
			m_ClickBlocker.SetActive(true);
			m_IsTransitioningOut = true;
			// The 0.5 second delay gives the out tween time to play before the level starts, and
			// the click blocker stops a second tap from spending another ticket.
			this.Invoke("StartMenuTransitionOut", 0.5f);
		}
	}

	public void OpenStore()
	{
		UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
	}
	public void OpenLoadout()
	{
		UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
	}
	public void OpenEvents()
	{
		UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
	}
	public void OpenSettings()
	{
		UISingletonScreen<SettingsScreen>.Instance.ShowMenu();
	}

	public void DebugSkipCompetitionCallback()
	{
		CompetitionController.Instance.DebugSkipCompetition();
	}

	public void DebugResetSkipCompetitionCallback()
	{
		CompetitionController.Instance.DebugResetCompetition();
	}

	public void OnGetMoreTickets()
	{
		// A message is shown only when the ad for tickets can't be watched.
		if (!TicketController.TryWatchAdForTickets())
		{
			UISingletonScreen<Message>.Instance.DisplaySimpleMessage(string.Empty, LocalisationManager.Instance.GetLocalisation(LocalisationEnum.AdvertUnavailable), null, null, false);
		}
	}
}
