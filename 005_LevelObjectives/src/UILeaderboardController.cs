/*
 * Shows a competition's leaderboard through a small state machine driven from Update. Initialise
 * stores the arguments and starts in either a waiting-for-login state or a fetching state, and
 * each state switches on its own layout object when it is entered. The fetching state sends one
 * GetLeaderboard request. A successful reply goes to the found state, which fills the per-rank
 * tables through OnGetLeaderboardResponse and CreatePlayerListing, replacing the player's server
 * entries with one built from the passed score. Centring the scroll view on the player's tile
 * waits for a later frame so the tables can reposition first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Competitions;
using SelnoRelClient.Leaderboards.Standard;
using SelnoRelClient.UserAccount.Common;

public partial class UILeaderboardController : MonoBehaviour
{
	#region Enums
	/// <summary>
	/// Layouts that SetLayout can show; None turns every layout object off.
	/// </summary>
	public enum eLayout
	{
		None,
		NotLoggedIn,
		Loading,
		NoInternet,
		Leaderboard,
		LeaderboardUnavailable
	}
	#endregion // Enums

	#region Structures
	/// <summary>
	/// Inputs given to Initialise: Competition supplies the leaderboard id to request, and a null
	/// PlayerScore means no entry is added for the player.
	/// </summary>
	public struct Args
	{
		public Competitions.CompetitionInstance Competition;
		public long? PlayerScore;
	}
	#endregion // Structures

	#region Private Classes
	private partial class State
	{
		protected UILeaderboardController Parent { get; private set; }

		protected bool Changed { get; set; }

		public State(UILeaderboardController parent)
		{
			Parent = parent;
		}
	}
	private sealed class NotLoggedInState : State
	{
		public NotLoggedInState(UILeaderboardController parent) : base(parent)
		{
		}

		public override void OnEnterState()
		{
			Parent.SetLayout(eLayout.NotLoggedIn);
		}

		/// <summary>
		/// A login from the layout's button moves on to looking for the score.
		/// </summary>
		public override void Update()
		{
			if (FacebookLoginManager.Singleton.IsLoggedIn())
			{
				Parent.SetState(new GettingLeaderboardResultsState(Parent));
			}
		}
	}
	/// <summary>
	/// Owns the single leaderboard request. It stays current after an error or a timeout, so a late
	/// successful reply still moves on to LeaderboardFoundState.
	/// </summary>
	private sealed class GettingLeaderboardResultsState : State
	{
		const float kTimeoutSeconds = 10.0f;

		/// <summary>
		/// Time since entering, counted in unscaled seconds so that a changed time scale does not
		/// stretch the timeout.
		/// </summary>
		float m_Duration = 0.0f;

		public GettingLeaderboardResultsState(UILeaderboardController parent) : base(parent)
		{
		}

		public override void OnEnterState()
		{
			Parent.SetLayout(eLayout.Loading);
			SelnoRelClient.SelnoRelterManager.Instance.GetSelnoRelter().Send(new SelnoRelClient.Valteria.Leaderboard.GetLeaderboard()
			{
				CompetitionIdentifier = Parent.GetCompetition().LeaderboardId,
				selnorelRequestCompleteCallback = OnGetLeaderboard
			}, new SelnoRelClient.BasicSelnoRelter.Options { errorMode = SelnoRelClient.BasicSelnoRelter.ErrorMode.ReturnError, networkErrorAsSelnoRelError = true });
		}

		/// <summary>
		/// Runs when the request completes; the check below drops replies that arrive after
		/// SetState has replaced this state.
		/// </summary>
		void OnGetLeaderboard(SelnoRelClient.SelnoRelRequest request)
		{
			// The screen may have been closed, or have moved on, while the request was out.
			if (Parent == null || Parent.m_State != this)
			{
				return;
			}
			// On error the layout changes but the state does not.
			if (request.selnorelError != null)
			{
				Parent.SetLayout(eLayout.NoInternet);
				return;
			}
			// Assumes a successful reply is a GetLeaderboardResponse; the cast throws otherwise.
			Parent.SetState(new LeaderboardFoundState((SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse)request.selnorelResponse, Parent));
		}

		/// <summary>
		/// A server that takes longer than the timeout to answer is shown as no connection.
		/// </summary>
		public override void Update()
		{
			// Past ten seconds this sets NoInternet on every frame without stopping the request.
			m_Duration += Time.unscaledDeltaTime;
			if (m_Duration > kTimeoutSeconds)
			{
				Parent.SetLayout(eLayout.NoInternet);
			}
		}
	}
	private sealed class LeaderboardFoundState : State
	{
		SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse m_LeaderboardResponse;

		public LeaderboardFoundState(SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response, UILeaderboardController parent) : base(parent)
		{
			m_LeaderboardResponse = response;
		}

		/// <summary>
		/// A leaderboard with no ranks has nothing to show.
		/// </summary>
		public override void OnEnterState()
		{
			if (m_LeaderboardResponse.Ranks == null || m_LeaderboardResponse.Ranks.Length == 0)
			{
				Parent.SetLayout(eLayout.LeaderboardUnavailable);
				return;
			}
			Parent.SetLayout(eLayout.Leaderboard);
			Parent.OnGetLeaderboardResponse(m_LeaderboardResponse);
		}
	}
	private sealed class SubmittingResultsState : State
	{
		LevelResults m_LevelResults;
		SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse m_LeaderboardResponse;

		public SubmittingResultsState(SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response, LevelResults levelResults, UILeaderboardController parent) : base(parent)
		{
			m_LeaderboardResponse = response;
			m_LevelResults = levelResults;
		}
	}
	#endregion // Private Classes

	#region Inspector members
	// Layouts
	[Header("Layouts")]
	[SerializeField] private GameObject m_LayoutNotLoggedIn;
	[SerializeField] private GameObject m_LayoutLoading;
	[SerializeField] private GameObject m_LayoutNoInternet;
	[SerializeField] private GameObject m_LayoutLeaderboard;
	[SerializeField] private GameObject m_LayoutLeaderboardUnavailable;

	// High Score Panel
	[Header("HighScore Panel")]
	[SerializeField] public UINewHighScorePanel m_NewHighScorePanel;

	// Entry lists
	[SerializeField][Header("Tables")] private UITable m_RankTable;


	// Rank boundaries
	[SerializeField][Header("Ranks")] private UILabel[] m_RankBoundaryScores;
	[SerializeField] private GameObject[] m_RankBoundaryTables;

	// Prefabs
	[Header("Prefabs")]
	[SerializeField] private GameObject m_PlayerEntryTile;

	// Scroll
	[Header("Scroll View")]
	[SerializeField] private UIScrollView m_LeaderboardScrollView;
	[SerializeField] private float m_DampenStrength;
	#endregion // Inspector members;

	#region Member Data
	/// <summary>
	/// Current state. Only SetState changes it, and OnGetLeaderboard compares against it to spot
	/// stale replies.
	/// </summary>
	private State m_State;
	private Args m_Args;

	/// <summary>
	/// The player's tile and its centring component, set by CreatePlayerListing and read by
	/// CenterScrollView; both stay null when the player has no tile.
	/// </summary>
	private Transform m_CurrentPlayerTransform;
	private UICenterOnChildOffset m_CenterOnMe;
	#endregion // Member Data

	#region Properties
	private CompetitionInstance GetCompetition()
	{
		return m_Args.Competition;
	}
	#endregion // Properties

	#region Unity Hooks
	void Start()
	{
		m_NewHighScorePanel.gameObject.SetActive(false);
	}
	public void OnDestroy()
	{
		SetState(null);
	}
	#endregion // Unity Hooks

	#region Private Methods
	/// <summary>
	/// Leaves the old state before entering the new one. Passing null only leaves, which is how
	/// OnDestroy gives the current state its leave call.
	/// </summary>
	void SetState(State state)
	{
		if (m_State != null)
		{
			MoonBugHelper.Log("Left state: " + m_State.GetType().Name);
			m_State.OnLeaveState();
			m_State = null;
		}

		m_State = state;
		if (m_State != null)
		{
			MoonBugHelper.Log("Entered state: " + m_State.GetType().Name);
			m_State.OnEnterState();
		}
	}
	/// <summary>
	/// Frame on which Update centres the scroll view; -1 means nothing is pending.
	/// </summary>
	private int m_FrameToFrameToCentreTable = -1;

	void Update()
	{
		// Runs before the state update, and the marker goes back to -1, so each schedule centres
		// once.
		if (m_FrameToFrameToCentreTable != -1 && Time.frameCount >= m_FrameToFrameToCentreTable)
		{
			CenterScrollView();
			m_FrameToFrameToCentreTable = -1;
		}

		if (m_State != null)
		{
			m_State.Update();
		}
	}
	/// <summary>
	/// For any value but None, exactly one layout object ends up active.
	/// </summary>
	private void SetLayout(eLayout layout)
	{
		m_LayoutNotLoggedIn.SetActive(layout == eLayout.NotLoggedIn);
		m_LayoutLoading.SetActive(layout == eLayout.Loading);
		m_LayoutNoInternet.SetActive(layout == eLayout.NoInternet);
		m_LayoutLeaderboard.SetActive(layout == eLayout.Leaderboard);
		m_LayoutLeaderboardUnavailable.SetActive(layout == eLayout.LeaderboardUnavailable);
	}
	/// <summary>
	/// States read m_Args through GetCompetition, so this must run first; each call leaves the old
	/// state and starts a new one.
	/// </summary>
	public void Initialise(Args args)
	{
		m_Args = args;
		if (FacebookLoginManager.Singleton.IsLoggedIn())
		{
			SetState(new GettingLeaderboardResultsState(this));
		}
		else
		{
			SetState(new NotLoggedInState(this));
		}

	}
	/// <summary>
	/// The delegate is cached so each press passes the same instance; NotLoggedInState notices the
	/// login by polling IsLoggedIn.
	/// </summary>
	public void OnLoginPressedCallback()
	{
		UI ui = SingletonMonoBehaviour<UI>.Instance;
		if (m_LoginCallback == null)
		{
			m_LoginCallback = OnFacebookLogIn;
		}
		ui.BeginFacebookLogin(m_LoginCallback, null);
	}

	internal void OnGetLeaderboardResponse(SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse response)
	{
		// The rank the passed score falls in, chosen by FindBestRank; it stays null without a
		// score, so the player is not re-added.
		SelnoRelClient.Leaderboards.Ranked.LeaderboardRank myBestRank = null;
		if (m_Args.PlayerScore != null)
		{
			myBestRank = GameLeaderboards.LeaderboardController.FindBestRank(m_Args.PlayerScore.Value, response.Ranks);
		}
		bool haveAddedMyself = false;
		for (int rankIdx = 0; rankIdx < response.Ranks.Length; ++rankIdx)
		{
			SelnoRelClient.Leaderboards.Ranked.LeaderboardRank lbRank = response.Ranks[rankIdx];

			// RankIndex is used as one-based, so rank 1 uses slot 0. The label is hidden and shown
			// again only when the rank has entries.
			m_RankBoundaryScores[lbRank.RankIndex - 1].gameObject.SetActive(false);
			if (lbRank.Entries != null)
			{
				m_RankBoundaryScores[lbRank.RankIndex - 1].gameObject.SetActive(true);
				m_RankBoundaryScores[lbRank.RankIndex - 1].text = UI.FormatScore(lbRank.RankBoundary);

				// Try to remove my facebook id and my ourselves. We then add it back in (if required).
				List<LeaderboardEntry> playerEntryList = new List<LeaderboardEntry>(lbRank.Entries);
				// Works on a copy and drops every entry that is the player, by network id or IsMe,
				// so the player appears at most once.
				for (int i = 0; i < playerEntryList.Count; ++i)
				{
					if (playerEntryList[i].User.NetworkUserId == FacebookLoginManager.Singleton.facebookConnectedUserId || playerEntryList[i].IsMe)
					{
						playerEntryList.Remove(playerEntryList[i]);
						// Steps back because later items shift down: with [A, me, B], removing at
						// 1 sets i to 0, and the loop then checks B at index 1.
						--i;
					}
				}

				// Do we need to add ourselves back in?
				LeaderboardEntry myEntry;
				// The player is added only to the rank matching myBestRank, and only once across
				// all ranks.
				if (!haveAddedMyself &&
					myBestRank != null &&
					lbRank.RankIndex == myBestRank.RankIndex)
				{
					myEntry = new LeaderboardEntry();
					myEntry.Score = m_Args.PlayerScore.Value;
					// A score of zero adds nothing and leaves haveAddedMyself false.
					if (myEntry.Score != 0.0f)
					{
						BasicSocialUserInformation userInfo = new BasicSocialUserInformation();
						userInfo.NetworkUserId = FacebookLoginManager.Singleton.facebookConnectedUserId;
						userInfo.DisplayName = FacebookLoginManager.Singleton.facebookUsername;

						myEntry.User = userInfo;

						playerEntryList.Add(myEntry);
						haveAddedMyself = true;
					}
				}

				// Highest score first; equal scores keep list order, so a re-added player who ties
				// another entry goes after it.
				List<LeaderboardEntry> sortedEntryList = playerEntryList.OrderByDescending(x => x.Score).ToList();
				for (int i = 0; i < sortedEntryList.Count; ++i)
				{
					LeaderboardEntry lbPlayerEntry = sortedEntryList[i];
					CreatePlayerListing(response, lbPlayerEntry, lbRank.RankIndex - 1);
				}

				m_RankBoundaryTables[rankIdx].GetComponent<UITable>().Reposition();
			}
			// Each call only moves centring to the next frame, so all ranks share one centring.
			UpdateBoundaries();
		}
		// Allow for nice center animation.
		m_LeaderboardScrollView.dampenStrength = 20.0f;
	}

	private void CreatePlayerListing(SelnoRelClient.Valteria.Leaderboard.GetLeaderboardResponse leaderboardResponse, LeaderboardEntry lbPlayerEntry, int rankIdx)
	{
		SelnoRelClient.Leaderboards.Ranked.LeaderboardRank lbRank = leaderboardResponse.Ranks[rankIdx];
		// The tile is spawned at the controller's position, then parented under the rank's table,
		// which Reposition lays out.
		GameObject trackedLeaderboardPlayer = GameObject.Instantiate(m_PlayerEntryTile, this.transform.position, Quaternion.identity);
		trackedLeaderboardPlayer.GetComponent<UILeaderboardPlayerScore>().Initialise(lbPlayerEntry);
		Generic.ObjectAttach(trackedLeaderboardPlayer.transform, m_RankBoundaryTables[rankIdx].transform);

		// Only a tile with the connected user's id becomes the centring target; if several match,
		// the last one created wins.
		if (lbPlayerEntry.User.NetworkUserId == FacebookLoginManager.Singleton.facebookConnectedUserId)
		{
			m_CurrentPlayerTransform = trackedLeaderboardPlayer.gameObject.transform;
			// Spring strength 25; OnFinished turns the component off once its move ends.
			m_CenterOnMe = trackedLeaderboardPlayer.GetOrAddComponent<UICenterOnChildOffset>();
			m_CenterOnMe.springStrength = 25.0f;
			m_CenterOnMe.onFinished += OnFinished;
		}
		m_RankBoundaryTables[rankIdx].GetComponent<UITable>().Reposition();
	}

	private void CenterScrollView()
	{
		// Lays out the outer table before centring so the tile's position is current.
		m_RankTable.Reposition();
		if (m_CurrentPlayerTransform != null)
		{
			m_CenterOnMe.CenterOn(m_CurrentPlayerTransform, 0.0f, 0.0f);
		}
	}
	private void UpdateBoundaries()
	{
		// Delays one frame so tables repositioned this frame have settled positions before
		// centring.
		m_FrameToFrameToCentreTable = Time.frameCount + 1;
	}

	/// <summary>
	/// Static, so all controllers share one cached delegate.
	/// </summary>
	private static FacebookLoginManager.FacebookLoginCompleteHandler m_LoginCallback;
	private static void OnFacebookLogIn(SelnoRelClient.Facebook.SignIn.ConnectFacebook response)
	{
		MoonBugHelper.Log("Leaderboards : Logged into Facebook, Looking for score.");
	}

	private void OnFinished()
	{
		m_CenterOnMe.enabled = false;
	}
	#endregion // Private Methods
}
