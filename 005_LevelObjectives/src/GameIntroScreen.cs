/*
 * Shows a pre-play intro screen with a chosen layout and an objective table for the current
 * competition, then hides it after a timeout or a tap. ShowMenu(time, introFinished, hideFinished)
 * picks the layout, builds the table and plays the appear tween. Update counts down to BeginHide,
 * and the end of its disappear tween leads to HideMenu. Each callback is cleared right after it is
 * called, so it fires at most once per show across the tap, timeout and hide paths.
 */
using UnityEngine;
using System;
using GameLeaderboards;
using LevelObjectives;
using Competitions;
using BrivaRo.DesignPatterns.ServiceLocators;
using BrivaRo;
using GameStates;

public class GameIntroScreen : UISingletonScreen<GameIntroScreen>
{
	[Serializable]
	public class Layout
	{
		public GameObject RootGameObject;
	}

	#region Private Fields
	[SerializeField]
	private UICompetitionTable m_ObjectiveTablePrefab;
	/// <summary>
	/// Created on each ShowMenu(time, ...) call under m_ObjectiveTableAnchor and destroyed in
	/// HideMenu.
	/// </summary>
	private UICompetitionTable m_ObjectiveTable;
	
	[SerializeField]
	private Transform m_ObjectiveTableAnchor;

	[SerializeField]
	private Layout m_Default;

	/// <summary>
	/// Alternative layouts, matched by their root GameObject name against m_CurrentLayoutName.
	/// </summary>
	[SerializeField]
	private Layout[] m_LayoutList;

	[SerializeField]
	private float m_HideTransitionTime = 0.5f;

	[SerializeField]
	private UICardPlaceholder[] m_DefaultCards;

	[SerializeField]
	private UITexture m_BackgroundTexture;

	[SerializeField]
	private TweenGroupController m_TweenGroup;

	[Tooltip("Temp variable for Oliver to apply his tweens when he's ready.")]
	[SerializeField]
	private bool m_TweenDefaultCards;
	#endregion

	protected override string m_ScreenName
	{
		get { return name; }
	}

	private float m_TimeRemaining;
	private Layout m_CurrentLayout;
	private Action m_IntroFinished = null;
	private Action m_HideFinished = null;

	private string m_CurrentLayoutName;

	#region Monobehaviour

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		m_TweenGroup.OnTweenGroupFinished += OnTweenGroupFinished;
	}

	#endregion

	/// <summary>
	/// Call this before ShowMenu(time, ...), because that method picks the layout.
	/// </summary>
	public void SetCurrentLayoutName(string layoutName)
	{
		m_CurrentLayoutName = layoutName;
	}

	public void SetDefaultLayout()
	{
		m_CurrentLayoutName = null;
	}

	public void ShowMenu(float time, Action introFinished, Action hideFinished)
	{
		m_IntroFinished = introFinished;
		m_HideFinished = hideFinished;
		m_TimeRemaining = time;
		m_CurrentLayout = null;

		m_Default.RootGameObject.SetActive(false);

		// Every layout is turned off first so only the selected one is shown; if names repeat, the
		// last match wins.
		for (int i = 0; i < m_LayoutList.Length; i++)
		{
			Layout lay = m_LayoutList[i];
			lay.RootGameObject.SetActive(false);

			if (lay.RootGameObject.name == m_CurrentLayoutName)
			{
				m_CurrentLayout = lay;
			}
		}

		// A null or empty name always selects m_Default, even if a listed layout matched.
		if (String.IsNullOrEmpty(m_CurrentLayoutName))
		{
			m_CurrentLayout = m_Default;
		}

		// When no name matches, no layout is activated, but the table and the appear tween still
		// run.
		if (m_CurrentLayout == null)
		{
			Debug.LogError("Could not find layout " + m_CurrentLayoutName, gameObject);
		}

		m_ObjectiveTable = Instantiate(m_ObjectiveTablePrefab) as UICompetitionTable;
		Generic.ObjectAttach(m_ObjectiveTable.transform, m_ObjectiveTableAnchor);

		long? playerScore;
		GameStates.PlayLevelState levelState = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>();

		{
			long highScore = 0;
			// playerScore stays null rather than 0 when no high score comes back for this
			// competition's leaderboard.
			if (SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardHighScore(SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition.LeaderboardId, out highScore))
			{
				playerScore = highScore;
			}
			else
			{
				playerScore = null;
			}
		}

		UILeaderboardController.Args leaderboardArgs;
		{
			leaderboardArgs.Competition = SingletonMonoBehaviour<CompetitionController>.Instance.CurrentCompetition;
			leaderboardArgs.PlayerScore = playerScore;
		}

		m_ObjectiveTable.Initialise(leaderboardArgs, null, null, false, false, levelState.StateArguments.ObjectiveSetIndex, SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<LevelObjectiveMgr>().GetLoadedObjectives(), null, false, null);

		ShowMenu();
	}

	public override void ShowMenu()
	{
		base.ShowMenu();

		if (m_CurrentLayout != null)
		{
			m_CurrentLayout.RootGameObject.SetActive(true);

			if (m_TweenDefaultCards)
			{
				SetCardPlaceholdersVisible(true);
			}
			else
			{
				SetCardPlaceholdersVisible(false);
			}
		}

		// Clearing HasBeganHiding below restarts the countdown in Update.
		m_TweenGroup.Reset();
		m_TweenGroup.PlayTweenGroupForward("AppearTween", true);
		HasBeganHiding = false;
	}

	public override void HideMenu()
	{
		DestroyTemplateCards();
		// This is read before base.HideMenu runs; only a screen that has left the stack clears
		// introFinished and fires hideFinished.
		bool isLeavingStack = !IsScreenInStack(this);

		if (isLeavingStack)
		{
			m_IntroFinished = null;
			HasBeganHiding = false;
		}

		base.HideMenu();

		if (m_ObjectiveTable)
		{
			Destroy(m_ObjectiveTable.gameObject);
		}

		if (isLeavingStack)
		{
			if (m_HideFinished != null)
			{
				m_HideFinished();
			}

			m_HideFinished = null;
		}
	}

	/// <summary>
	/// AppearTween reveals the deferred placeholders; DisappearTween hides the screen, then calls
	/// hideFinished if HideMenu has not already called it.
	/// </summary>
	private void OnTweenGroupFinished(int group, string tween)
	{
		switch (tween)
		{
			case "AppearTween":
			{
				if (!m_TweenDefaultCards)
				{
					SetCardPlaceholdersVisible(true);
				}
				break;
			}
			case "DisappearTween":
			{
				HideMenu();

				if (m_HideFinished != null)
				{
					m_HideFinished();
					m_HideFinished = null;
				}

				break;
			}
		}
	}

	private void Update()
	{
		// Example: after ShowMenu(3, ...), frame deltas are subtracted until the value drops below
		// zero; BeginHide then sets HasBeganHiding, so it runs only once.
		if (IsScreenActive && !HasBeganHiding)
		{
			m_TimeRemaining -= Time.deltaTime;

			if (m_TimeRemaining < 0.0f)
			{
				BeginHide(m_HideTransitionTime);
			}
		}
	}

	public bool HasBeganHiding
	{
		get;
		private set;
	}

	public void OnScreenTapped()
	{
		// A tap skips the tweens: introFinished fires, then the screen hides at once.
		if (m_IntroFinished != null)
		{
			m_IntroFinished();
			m_IntroFinished = null;
		}

		HideMenu();

		if (m_HideFinished != null)
		{
			m_HideFinished();
			m_HideFinished = null;
		}
	}

	public void BeginHide(float time)
	{
		if (!m_TweenDefaultCards)
		{
			SetCardPlaceholdersVisible(false);
		}

		m_TweenGroup.PlayTweenGroupForward("DisappearTween", true);

		// introFinished fires when hiding starts, not when the disappear tween ends.
		if (m_IntroFinished != null)
		{
			m_IntroFinished();
			m_IntroFinished = null;
		}

		HasBeganHiding = true;
	}

	public void CreateTemplateCards()
	{
		for (int i = 0; i < m_DefaultCards.Length; i++)
		{
			m_DefaultCards[i].CreateCard();
		}
	}

	public void DestroyTemplateCards()
	{
		for (int i = 0; i < m_DefaultCards.Length; i++)
		{
			m_DefaultCards[i].DestroyCard();
		}
	}

	public void SetCardPlaceholdersVisible(bool flag)
	{
		for (int i = 0; i < m_DefaultCards.Length; i++)
		{
			m_DefaultCards[i].gameObject.SetActive(flag);
		}
	}
}
