/*
 * Pause screen that keeps a delegate while shown and tells it to exit or resume when hidden.
 * Showing hides misc panels, resets the exit flag and reads the player's leaderboard high score
 * for the current competition. It then creates an objective table under the anchor, filled from
 * the active play level state and the loaded objectives. Hiding destroys that table and, once the
 * screen is out of the stack, calls the delegate and drops it. The exit button asks for a yes/no
 * confirmation; yes sets the exit flag and then hides.
 */
using UnityEngine;
using Competitions;
using BrivaRo.DesignPatterns.ServiceLocators;
using LevelObjectives;
using GameStates;
using GameLeaderboards;

public class PauseScreenDefault : UIScreen
{

	private IPauseScreenDelegate 	m_PauseScreenDelegate = null;
	/// <summary>
	/// Set only by ExitGame and reset on every show, this decides between ExitGame and ResumeGame
	/// on hide.
	/// </summary>
	private bool m_ExitRequestedByPlayer;

    [SerializeField]
    private UICompetitionTable m_ObjectiveTablePrefab;
    private UICompetitionTable m_ObjectiveTable;
    [SerializeField]
    private Transform m_ObjectiveTableAnchor;

    [SerializeField]
    private UILabel            m_DailyTimer;
    [SerializeField]
    private DailyWordDisplay   m_DailyWord;
    [SerializeField]
    private GameObject         m_DailyAvailable;
    [SerializeField]
    private GameObject         m_DailyUnavailable;

    [SerializeField]
    private Transform[] CardTransforms;
    [SerializeField]
    private CardDefinition[] m_DefaultCards;

    public bool showing
    {
        // Also true while the screen sits in the screen stack without being active, so a screen
        // opened on top still counts as showing.
        get { return IsScreenActive || IsScreenInStack(this); }
    }

    protected override string m_ScreenName { get { return Constants.pause_menu_screen; } }
	
	/// <summary>
	/// The delegate has to be stored before ShowMenu runs, because HideMenu calls it later.
	/// </summary>
	public void ShowMenu(IPauseScreenDelegate sd)
	{
		m_PauseScreenDelegate = sd;
		ShowMenu();
	}

	// Still used by a btn callback on this screen 
	public override void ShowMenu()
	{
		base.ShowMenu();

		if (m_PauseScreenDelegate == null)
		{	
			Debug.LogError("PauseScreenDefault -  Screen has no pause screen delegate");
		}

		UI.Instance.HideMiscPanels();
		m_ExitRequestedByPlayer = false;


		PlayLevelState levelState = GameController.Instance.GetFirstActiveState<PlayLevelState>();
        
	    long score = 0;
		
		long? competitionScore;
		// When no high score exists, competitionScore stays null rather than 0, so the table gets
		// no player score.
		if( LeaderboardController.Instance.GetLeaderboardHighScore( CompetitionController.Instance.CurrentCompetition.LeaderboardId,
			out score ) )
		    competitionScore = score;
		else competitionScore = null;
		

		UILeaderboardController.Args pauseCompArgs = new UILeaderboardController.Args();
		pauseCompArgs.Competition = CompetitionController.Instance.CurrentCompetition;
		pauseCompArgs.PlayerScore = competitionScore;
		
		// A new table is made on every show and destroyed in HideMenu, so paired show and hide
		// calls keep one table alive.
		m_ObjectiveTable = Instantiate(m_ObjectiveTablePrefab);
		Generic.ObjectAttach(m_ObjectiveTable.transform, m_ObjectiveTableAnchor);
		
		var levelMan = ServiceLocator.Instance.GetService<LevelObjectiveMgr>();
		var modifiedObjectives = levelState.GetModifiedObjectives();
		m_ObjectiveTable.Initialise(pauseCompArgs, null, null, true, false, GameController.Instance.GetFirstActiveState<PlayLevelState>().StateArguments.ObjectiveSetIndex,
					  levelMan.GetLoadedObjectives(), modifiedObjectives);
	
	}

	public override void ShowMenu_InvokeNextFrame()
	{
		base.ShowMenu_InvokeNextFrame();	
	}

	public override void HideMenu()
	{
		base.HideMenu();

        Destroy(m_ObjectiveTable.gameObject);

		// While this screen is still in the stack the delegate is kept, and resume or exit waits
		// until a later hide removes it.
		if (!IsScreenInStack(this))
		{
			if (m_ExitRequestedByPlayer)
			{
				m_PauseScreenDelegate.ExitGame();
			}
			else
			{
				m_PauseScreenDelegate.ResumeGame();
			}
			m_PauseScreenDelegate = null;
		}
	}
	
	public void ExitGame()
	{
		m_ExitRequestedByPlayer = true;
		HideMenu();
	}

	public void PauseMenuExitCallback()
	{
		UISingletonScreen<Message>.Instance
			.DisplayYesNoMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.EndRun),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.QuitMessage), ExitGame, null);
	}

	public void PauseMenuSettingsCallback()
	{
		UISingletonScreen<SettingsScreen>.Instance.ShowMenu();
	}
	
	public void Update()
	{

    }

    /// <summary>
    /// Maps a card count to CardTransforms slots, keeping cards centred. A count of 1 uses the
    /// middle slot 1, 2 uses the outer slots 0 and 2, and 3 or more, or any negative count, uses 0,
    /// 1 and 2.
    /// </summary>
    int[] GetTransformIndices(int count)
    {
        switch(count)
        {
            case 0: return new int[] {};
            case 1: return new int[] {1};
            case 2: return new int[] {0,2};
            case 3: default: return new int[] {0,1,2};
        } 
    }

    void AllocateCardTransform(int index, CardDefinition cardDef)
    {
        CardTemplate thisCardTemplate = CardManager.Instance.InstantiateCardTemplate(cardDef, true);
        // Parenting with worldPositionStays false puts the template in the slot's local frame, and
        // the next line centres it on the slot.
        thisCardTemplate.transform.SetParent(CardTransforms[index], false);
        thisCardTemplate.transform.localPosition = Vector3.zero;
    }
}
