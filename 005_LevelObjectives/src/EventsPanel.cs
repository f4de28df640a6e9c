using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using BrivaRo.DesignPatterns.ServiceLocators;
using GameLeaderboards;
using LevelObjectives;
using Competitions;
using FFAchievements;
using SelnoRelClient.MiderelTrollRace2;

/// <summary>
/// Scrollable events board: places a marker for the next, running and other generated competitions,
/// fills the leaderboard table for the running one and shows arrows pointing toward it when it is
/// off screen.
/// </summary>
public class EventsPanel : MainMenuPanelController
{
    [SerializeField]
    [Header("Panels")]
    GameObject m_BoardMapContainer;

    [SerializeField]
    GameObject m_BoardScrollView;

    [SerializeField]
    GameObject m_BoardOverlayPanel;

    [SerializeField]
    GameObject m_DragOverlay;

    [SerializeField]
    GameObject m_CompetitionContainer;

    [SerializeField]
    GameObject m_CompetitionAnchor;

    [SerializeField]
    [Header("Prefabs")]
    UICompetitionMarker m_UnknownCompetitionPrefab;

    [SerializeField]
    UICompetitionMarker m_PastCompetitionPrefab; //pas competitions with scores recorded

    [SerializeField]
    UICompetitionMarker m_CurrentCompetitionPrefab;

    [SerializeField]
    UICompetitionMarker m_CurrentInfiniteCompetitionPrefab;

    [SerializeField]
    UICompetitionMarker m_FutureCompetitionPrefab;

    [SerializeField]
    [Header("Sprites")]
    UISprite[] m_ScrollUpSprite;
    [SerializeField]
    UISprite[] m_ScrollDownSprite;

    [Header("Override Transforms")]
    [SerializeField]
    GameObject m_BoardScaleTransform;
    [SerializeField]
    Transform m_BoardOverrideTransform;

    [SerializeField]
    Transform m_TableOverrideTransform;

    [SerializeField]
    [Header("Placeholders")]
    GameObject m_RootPlaceholderTransform;

    [SerializeField]
    GameObject m_PlaceholderFallback;

    [SerializeField]
    GameObject m_AchievementButtonObject;

    [SerializeField]
    GameObject m_LeaderboardButtonObject;

    [Header("Helpers")]

    [SerializeField]
    UICenterOnChild m_UICentreOnChild;
    [SerializeField]
    TweenGroupController m_SwipeOverlayTweenController;

    [Header("Competition Table")]
    [SerializeField]
    UICompetitionTable m_CompetitionTable;

    [SerializeField]
    float m_VisibleSafeZone = 50f; //how many screenspace pixels from the top or bottom of the screen can the current competition be before the scroll indicator appears?

    [SerializeField]
    float m_ScrollArrowAlphaSpeed = 1f;
    
    Competitions.CompetitionInstance[] m_Competitions;
    Competitions.CompetitionInstance m_CurrentCompetition;
    Competitions.CompetitionInstance m_CurrentFutureCompetition; //next upcoming competition

    public override bool AllowMessageManagerMessages  { get { return true; } }
    public override string MessageManagerSpaceName { get { return "EventsScene"; } }

    bool m_ShouldFocusOnCurrentCompetition;
	
	/// <summary>
	/// Controller and leaderboard events only raise a flag; the rebuild itself runs on the next
	/// Update.
	/// </summary>
	void Start()
	{
		SingletonMonoBehaviour<CompetitionController>.Instance.OnCompetitionDidBegin += RefreshAfterTrackChange;
		SingletonMonoBehaviour<CompetitionController>.Instance.OnCompetitionLoadedFromSave += RefreshAfterCompetitionLoaded;

		//events scene fixes
		SingletonMonoBehaviour<LeaderboardController>.Instance.OnTrophyCollection += OnTrophyCollection;
	}

	void OnTrophyCollection()
	{
		m_ShouldFocusOnCurrentCompetition = true;
	}

	/// <summary>
	/// The deferred refresh runs first so the arrow logic below already uses the new current
	/// competition.
	/// </summary>
	public void Update()
	{
		if (m_ShouldFocusOnCurrentCompetition)
		{
			m_ShouldFocusOnCurrentCompetition = false;
			RefreshAfterTrackChange();
		}

		if (m_CurrentCompetition != null)
		{
			//control arrow sprites, to indicate where the current competition lives when it's not on screen

			//determine UI-space height of current competition:
			Transform t = GetTransform(m_CurrentCompetition);
			// Arrows are driven by how far the current competition's marker sits from the vertical
			// screen centre, in screen pixels.
			float halfScreenSpaceHeight = Screen.height * 0.5f;
			float competitionCentre = (UICamera.mainCamera.WorldToScreenPoint(t.position)).y;
			float difference = competitionCentre - halfScreenSpaceHeight;
			float distance = Mathf.Abs(difference);

			// Example: 50 with a safe zone of 50 gives 0; with speed 1, a distance of 305 gives
			// 255, which becomes full alpha after the divide by 255 below.
			float alpha = (distance - m_VisibleSafeZone) * m_ScrollArrowAlphaSpeed;

			//put arrows in neutral zone
			for (int i = 0; i < m_ScrollUpSprite.Length; i++)
			{
				m_ScrollUpSprite[i].alpha = 0f; 
			}

			for (int i = 0; i < m_ScrollDownSprite.Length; i++)
			{
				m_ScrollDownSprite[i].alpha = 0f;
			}

			// Positive difference means the marker is above the centre, so only the up arrows fade
			// in; at exactly zero both sets stay hidden.
			if (difference > 0f)
			{
				if(distance > m_VisibleSafeZone)
				{
					for (int i = 0; i < m_ScrollUpSprite.Length; i++)
					{
						m_ScrollUpSprite[i].alpha = Mathf.Clamp01(alpha / (float)byte.MaxValue);
					}
				}
			}
			else if (difference < 0f)
			{
				if (distance > m_VisibleSafeZone)
				{
					for (int i = 0; i < m_ScrollDownSprite.Length; i++)
					{
						m_ScrollDownSprite[i].alpha = Mathf.Clamp01(alpha / (float)byte.MaxValue);
					}
				}
			}
		}

		// The drag overlay is only shown on the focused panel, and only while centring is not in
		// progress.
		if (SwipeMainMenu.Instance.CurrentlyFocusedPanel != this)
		{
			m_DragOverlay.SetActive(false);
		}
		else
		{
			m_DragOverlay.SetActive(!m_UICentreOnChild.enabled);
		}
	}

	public override void OnParentScreenPushed() 
    {
        base.OnParentScreenPushed();

        RefreshAfterTrackChange();
    }

    public override void OnParentScreenPopped()
    {
        base.OnParentScreenPopped();
    }

    /// <summary>
    /// The focus check must happen before base.GainedFocus, since the base call may change which
    /// panel counts as focused.
    /// </summary>
    public override void GainedFocus()
    {
        bool shouldCenter = true;

        if (SwipeMainMenu.Instance.CurrentlyFocusedPanel == this)
        {
            //already focused, so keep the current scroll position
            shouldCenter = false;
        }

        base.GainedFocus();

        if (shouldCenter)
        {
            //center on current competition again
            CenterOn(SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition);
        }
    }

    //---------------------------------------

    void RefreshAfterTrackChange() //a new track has just been loaded
    {
        // Display order: the next upcoming competition, then the running one, then the rest
        // without duplicates. Returns early, leaving the old board, when there is no current
        // competition.
        List<CompetitionInstance> competitionsToDisplay = new List<CompetitionInstance>();

        if (SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition == null)
        { 
            Debug.LogError("current competition is null. we can't load the board to show a current competition.");
            return;
        }

        m_CurrentCompetition = SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition;

        //generate an example future competition for the competition board
        CompetitionInstance[] arrayFutureCompetitions = SingletonMonoBehaviour<CompetitionController>.Instance.GenerateFutureCompetitions();

        // An empty future list leaves m_CurrentFutureCompetition null, so no marker gets the
        // future prefab.
        if (arrayFutureCompetitions.Length > 0)
        {
            m_CurrentFutureCompetition = arrayFutureCompetitions[0];
            competitionsToDisplay.Add(m_CurrentFutureCompetition);
        }
        else
        {
            m_CurrentFutureCompetition = null;
        }
      
        //display the currently running competition:
        competitionsToDisplay.Add(m_CurrentCompetition);

        //add the remaining future competitions
        CompetitionInstance[] futureCompetitions = SingletonMonoBehaviour<CompetitionController>.Instance.GenerateFutureCompetitions();

        for (int i = 0; i < futureCompetitions.Length; i++)
        {
            var competitionObject = futureCompetitions[i];
            bool exists = competitionsToDisplay.Any(c => c == competitionObject);
            
            if (exists == false)
            {
                competitionsToDisplay.Add(competitionObject);
            }
        }

        // Starts at 1 because index 0 was added first.
        for (int i = 1; i < arrayFutureCompetitions.Length; i++)
        {
            var competitionObject = arrayFutureCompetitions[i];
            bool exists = competitionsToDisplay.Any( c => c == competitionObject);

            if (exists == false)
            {
                competitionsToDisplay.Add(competitionObject);
            }
        }

        StringBuilder log = new StringBuilder("Events: Creating ");

        for (int i = 0; i < competitionsToDisplay.Count; i++)
        {
            LeaderboardController.ILeaderboardMeta leaderboardMeta = SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardMeta(competitionsToDisplay[i].LeaderboardId);

            if (leaderboardMeta != null)
            {
                log.AppendFormat("[{0}] leaderboard [{1}, {2}, {3}, {4}] ", i, leaderboardMeta.LeaderboardId, leaderboardMeta.RewardState, (leaderboardMeta.HasReceivedTrophyRank ? leaderboardMeta.TrophyRank.ToString() : "-"), leaderboardMeta.HighScore);
            }
            else
            {
                log.AppendFormat("[{0}] leaderboard [{1}] couldn't get leaderboardMeta", i, competitionsToDisplay[i].LeaderboardId);
            }
        }

        Debug.Log(log);

        // Must be set before RefreshAfterCompetitionLoaded, which places markers from this array.
        m_Competitions = competitionsToDisplay.ToArray();

        //load score for leaderboard
        long score = 0;
        // finalScore is null when no high score is stored, which lets the table tell "no score"
        // apart from a score of 0.
        long? finalScore = SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardHighScore(SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.LeaderboardId, out score) ? (long?)score : null;

        //set leaderboard table
        UILeaderboardController.Args args = new UILeaderboardController.Args()
        {
            Competition = SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition,
            PlayerScore = finalScore,
        };

        m_CompetitionTable.gameObject.SetActive(true);

        m_CompetitionTable.Initialise(
            args,
            null,
            null,
            false,
            false, 
            SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.ObjectiveSetIndex, 
            SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>().GetLoadedObjectives(),
            null,
            false,
            null);

        
        m_CompetitionContainer.SetActive(true);
        
        m_BoardMapContainer.SetActive(true);
        m_BoardOverlayPanel.SetActive(true);
        m_BoardScrollView.SetActive(true);

        // This subscribes on every refresh and nothing here unsubscribes, so the handler can run
        // several times per finish.
        m_UICentreOnChild.onFinished += HandleUICenterOnChildFinished;

	    //We are after visuals for the compettion board events scene:
        RefreshAfterCompetitionLoaded();

        // Below 1.6 covers 4:3 screens (1.333); wider screens keep the authored layout.
        if (UICamera.mainCamera.aspect < 1.6f) //4:3 devices ( or less? no support for 16:9 atm) // fix for iPad pro12; expected test result for aspect is 1.333333
        {
            m_BoardScaleTransform.transform.localPosition = m_BoardOverrideTransform.localPosition;
            m_BoardScaleTransform.transform.localRotation = m_BoardOverrideTransform.localRotation;
            m_BoardScaleTransform.transform.localScale = m_BoardOverrideTransform.localScale;

            m_CompetitionContainer.transform.localPosition = m_TableOverrideTransform.localPosition;
            m_CompetitionContainer.transform.localRotation = m_TableOverrideTransform.localRotation;
            m_CompetitionContainer.transform.localScale = m_TableOverrideTransform.localScale;
        }

        CenterOn(SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition);

        //If we're logged in, the achievement and leaderboard buttons should appear
        bool isLoggedIn = SingletonMonoBehaviour<FFAchievementManager>.Instance.LoggedIn;
        m_AchievementButtonObject.SetActive(isLoggedIn);
        m_LeaderboardButtonObject.SetActive(isLoggedIn);
	}

	/// <summary>
	/// Rebuilds every marker from m_Competitions; old ones are destroyed first so refreshes don't
	/// stack them.
	/// </summary>
	void RefreshAfterCompetitionLoaded() //called when we load a track and scores for the induvidual competitions have been loaded
	{
        DestroyCompetitionMarkers();

        //Place markers on the board:
        for (int i = 0; i < m_Competitions.Length; i++)
        {
            Transform competitionTransform = GetTransform(m_Competitions[i]);

            // A missing placeholder never yields null here because GetTransform falls back to
            // m_PlaceholderFallback.
            if (competitionTransform == null)
            {
                MoonBugHelper.LogWarning("Couldn't find event for track: " + m_Competitions[i].TrackLevel.name);
            }

            UICompetitionMarker competitionMarkerPrefab;

            //check if board has high score
            bool competitionResultSaved = SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardMeta(m_Competitions[i].LeaderboardId) != null;
            bool currentlyRunning = m_Competitions[i] == m_CurrentCompetition;
            bool futureCompetition = m_Competitions[i].StartTimeUTC > DateTime.UtcNow;

            

            // Priority: running, then the chosen next competition if it has not started, then any
            // with stored leaderboard data, otherwise unknown.
            if (currentlyRunning)
            {
                if (m_Competitions[i].IsInfiniteCompetition)
                {
                    competitionMarkerPrefab = m_CurrentInfiniteCompetitionPrefab;
                }
                else
                {
                    competitionMarkerPrefab = m_CurrentCompetitionPrefab;
                }
            }
            else if (futureCompetition && m_Competitions[i] == m_CurrentFutureCompetition)
            {
                competitionMarkerPrefab = m_FutureCompetitionPrefab;
            }
            else if (competitionResultSaved) //we have stats, so user must have played this competition before
            {
                competitionMarkerPrefab = m_PastCompetitionPrefab;
            }
            else
            {
                competitionMarkerPrefab = m_UnknownCompetitionPrefab;
            }

            var marker = Instantiate(competitionMarkerPrefab); 
            NGUIDepthAssist.ObjectAttachDepth(marker.transform, competitionTransform);

            marker.Initialise(m_Competitions[i]);
        }
	}

	//------------------------------------

    void RefreshAfterTrackChange(CompetitionInstance competition)
    {
        OnTrophyCollection();
    }

	void RefreshAfterCompetitionLoaded(CompetitionInstance competition)
	{
		OnTrophyCollection();
	}

    void OnTrophyCollection(LeaderboardController.ILeaderboardMeta leaderboardMeta)
    {
        OnTrophyCollection();
    }

    //----------------------------------------
    void HandleUICenterOnChildFinished()
    {
        //we're in 'scroll' view mode, so make things interactable by restoring the transparent touch-intercepter:
        m_BoardOverlayPanel.SetActive(true);

        //disable centreOnChild after it finishes, so that it doesnt lock the position when a player isn't manually scrolling
        m_UICentreOnChild.enabled = false;
    }


    void CenterOn(CompetitionInstance competitionInstance)
    {
        Transform target = GetTransform(competitionInstance);

        CenterOn(target);
    }

    void HandleUICenterOnChildFinishedWithoutSwipeOverlay()
    {
        //scrolling has stopped, so we'll be removing centreOnChild object so that it doesnt lock position
        m_UICentreOnChild.CenterOn(null); //stop centering
    }
    /// <summary>
    /// The overlay is hidden and the centring component enabled so the scroll can move;
    /// HandleUICenterOnChildFinished puts both back.
    /// </summary>
    void CenterOn(Transform target)
    {
        //sort-out enabling and disabling all the nessesary game-objects, and register a callback once the re-centereing finishes
        m_BoardOverlayPanel.SetActive(false); //these are disabled so that centreing can happen
        m_UICentreOnChild.enabled = true; //but this needs to be re-enabled

        //Now we scroll the board back to the target:
        m_UICentreOnChild.CenterOn(target);

        //after the scrolling back to current position is done, we want to go back to a static board:
        m_UICentreOnChild.onFinished += HandleUICenterOnChildFinishedWithoutSwipeOverlay;
    }
    //-------------------------------------------

    Transform GetTransform(CompetitionInstance k_Competition)
    {
        // Markers are placed by matching a placeholder child's name to the track level's name.
        Transform t = m_RootPlaceholderTransform.transform.Find(k_Competition.TrackLevel.name);

        if (t == null) //This only e.g. happens on day 0 of new PG season.
        {
            t = m_PlaceholderFallback.transform;
        }

        return t;
    }

    /// <summary>
    /// Clears markers under the fallback and under every placeholder, because any of them may hold
    /// one.
    /// </summary>
    void DestroyCompetitionMarkers()
    {
        Generic.DestroyChildren(m_PlaceholderFallback);
        
        for (int i = 0; i < m_RootPlaceholderTransform.transform.childCount; i++)
        {
            Transform t = m_RootPlaceholderTransform.transform.GetChild(i);
            Generic.DestroyChildren(t.gameObject);
        }
    }

    /// <summary>
    /// display social interface:
    /// </summary>
    public void OpenSocialAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void OpenSocialLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }
}
