/*
 * Coordinates the game's lifetime as a singleton: it owns a stack of game states, runs start-up
 * loading, and relays app pause and level events to subscribers. Awake builds the state stack, and
 * Start creates resources, then pushes a load state that is handed StartServerSyncWrapper, which
 * pushes either the play-level pair or the front end. LoadJob is a coroutine that waits for
 * performance detection, repeats the server sync until it succeeds, initialises the managers and
 * the track controller, and then reports completion. Update forwards the back key to the top state
 * and ticks the stack every frame, while the pause and focus callbacks decide whether a resume
 * must request a server sync. ServerData follows the hybrid asset manager's load and unload
 * events, and forwardsMode is shared state that drives both the player's rotation and the choice
 * of camera behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Competitions;
using FFTutorial;
using SelnoRelClient;
using SelnoRelClient.Facebook.SignIn;
using BrivaRo;
using GameLeaderboards;
using MessageScreens;
using ResourceMan;
using UnityEngine;
using static ValidationUtility;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class GameController : SingletonMonoBehaviour<GameController>, IValidatable
{
	/// <summary>
	/// Values after each explicit one count up implicitly, so Tap is 9 and Track 10, running to
	/// Miderel 20 and MiderelCollect 21, then ShadowCast 23 through Avatar 30; inserting a member
	/// mid-run shifts every later value.
	/// </summary>
	public enum GameLayers
	{
		Default,
		GUI = 5,
		Zones = 8,
		Tap,
		Track,
		Obstacle,
		Collectable,
		Frontend,
		Triggers,
		MiscPlayerTriggerActivator,
		MiscPlayerTrigger,
		RespawnZones,
		UI3D,
		Cutscene,
		Miderel,
		MiderelCollect,
		ShadowCast = 23,
		ShadowReceive,
		Wingsuit,
		UIFore,
		CharacterDefault,
		Ragdoll,
		Trail,
		Avatar
	}

	/// <summary>
	/// Bit masks for the layers. Each single-bit flag that shares a name with GameLayers is 1
	/// shifted left by that layer's value, for example Tap 9 gives 0x200 and ShadowCast 23 gives
	/// 0x800000. The last six members are aliases or unions of those bits.
	/// </summary>
	[Flags]
	public enum GameLayersFlags
	{
		Default = 0x1,
		GUI = 0x20,
		Zones = 0x100,
		Tap = 0x200,
		Track = 0x400,
		Obstacle = 0x800,
		Collectable = 0x1000,
		Frontend = 0x2000,
		Triggers = 0x4000,
		MiscPlayerTriggerActivator = 0x8000,
		MiscPlayerTrigger = 0x10000,
		RespawnZones = 0x20000,
		UI3D = 0x40000,
		ShodowProjection = 0x80000,
		Miderel = 0x100000,
		MiderelCollect = 0x200000,
		ShadowCast = 0x800000,
		ShadowReceive = 0x1000000,
		Wingsuit = 0x2000000,
		UIFore = 0x4000000,
		CharacterDefault = 0x8000000,
		Ragdoll = 0x10000000,
		Trail = 0x20000000,
		Avatar = 0x40000000,
		/// <summary>
		/// Obstacles and NearMiss carry the same bit as Obstacle, 0x800, so they cannot be told
		/// apart once combined.
		/// </summary>
		Obstacles = 0x800,
		NearMiss = 0x800,
		/// <summary>
		/// Rideable is Track | Obstacle: 0x400 + 0x800 = 0xC00.
		/// </summary>
		Rideable = 0xC00,
		/// <summary>
		/// GameTriggers is Triggers | RespawnZones: 0x4000 + 0x20000 = 0x24000.
		/// </summary>
		GameTriggers = 0x24000,
		/// <summary>
		/// AllCharacter is Miderel | Wingsuit | CharacterDefault: 0x100000 + 0x2000000 + 0x8000000
		/// = 0xA100000.
		/// </summary>
		AllCharacter = 0xA100000,
		/// <summary>
		/// CharacterCollision is Track | Obstacle | Triggers | RespawnZones: 0x400 + 0x800 + 0x4000
		/// + 0x20000 = 0x24C00.
		/// </summary>
		CharacterCollision = 0x24C00
	}

	/// <summary>
	/// A counter that invokes OnZero once Signal has been called as many times as the starting
	/// count, for example new CountdownEvent(2) fires after the second Signal.
	/// </summary>
	public class CountdownEvent
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int m_currentCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int m_initialCount;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Action m_onZero;

		public int CurrentCount
		{
			get
			{
				return m_currentCount;
			}
			protected set
			{
				m_currentCount = value;
			}
		}

		public int InitialCount
		{
			get
			{
				return m_initialCount;
			}
			protected set
			{
				m_initialCount = value;
			}
		}

		/// <summary>
		/// The add and remove accessors retry a compare-and-swap until no other thread has changed
		/// m_onZero between the read and the write, so subscriptions made at the same time are not
		/// lost.
		/// </summary>
		public event Action OnZero
		{
			add
			{
				Action action = m_onZero;
				Action action2;
				do
				{
					action2 = action;
					action = Interlocked.CompareExchange(ref m_onZero, (Action)Delegate.Combine(action2, value), action);
				}
				while ((object)action != action2);
			}
			remove
			{
				Action action = m_onZero;
				Action action2;
				do
				{
					action2 = action;
					action = Interlocked.CompareExchange(ref m_onZero, (Action)Delegate.Remove(action2, value), action);
				}
				while ((object)action != action2);
			}
		}

		/// <summary>
		/// CurrentCount and InitialCount both start at _count; InitialCount is not changed
		/// afterwards by this class.
		/// </summary>
		public CountdownEvent(int _count)
		{
			CurrentCount = (InitialCount = _count);
		}

		/// <summary>
		/// The count drops on every call, and OnZero fires only on the call that lands exactly on
		/// 0. Further calls go negative and fire nothing, and a starting count of 0 goes straight
		/// to -1, so it never fires.
		/// </summary>
		public void Signal()
		{
			int num = (CurrentCount = CurrentCount - 1);
			if (num == 0 && m_onZero != null)
			{
				m_onZero();
			}
		}
	}

	[Serializable]
	public class DailyBonusRewards
	{
		public enum ERewardType
		{
			kRewardCoins,
			kRewardSuperMysteryBox,
			kRewardsGems
		}

		public int quantity;

		public ERewardType rewardType;
	}

	[Serializable]
	public class FacebookSigninRewards
	{
		public string localisationID;

		public ObscuredInt reward;

		public ObscuredString rewardType;

		public string sprite;

		public ObscuredString itemName;
	}

	/// <summary>
	/// Persistent per-user statistics, stored through User settings under the key "EDST".
	/// </summary>
	[Serializable]
	public class Stats
	{
		/// <summary>
		/// Counts LoadStats calls; SaveStats uses it only to log an error when it is called before
		/// any load, and it still writes the value.
		/// </summary>
		private int loaded;

		public float endlessDistanceSinceTutorial;

		public void LoadStats()
		{
			loaded++;
			SingletonMonoBehaviour<User>.Instance.GetSetting("EDST", out endlessDistanceSinceTutorial);
		}

		public void SaveStats()
		{
			if (loaded == 0)
			{
				Debug.LogError("You are attempting to save stats without giving them initial values bud.");
			}
			SingletonMonoBehaviour<User>.Instance.SetSetting("EDST", endlessDistanceSinceTutorial);
		}
	}

	/// <summary>
	/// Window position and visibility for DrawDebugPanel; the debugPanel instance is static, so
	/// every GameController shares one.
	/// </summary>
	private sealed class DebugPanelSettings
	{
		public Rect windowRect;

		public bool visible;
	}

	public delegate void StateChange(FFStates.State old, FFStates.State newState);

	public delegate void PauseDelegate(bool pauseStatus);

	public delegate void backButtonDelegate();

	public delegate void EndlessStart(Context context);

	public delegate void LevelResultStateWillShow(LevelResults levelResults);

	public delegate void PlayerDirectionChanged(bool isForwards);

	[Header("~ Technical ~")]
	[SerializeField]
	private int m_FPSLimitInEditor = 60;

	[SerializeField]
	private int m_FPSLimitInEditorRange = 5;

	[SerializeField]
	[Tooltip("When the app is minimised, how long before returning should we allow it without forcing it to refresh")]
	private int m_ServerSyncMinAppBackgroundTime = 30;

	[SerializeField]
	private DecorationLevel decorationLevel = DecorationLevel.Fantastic;

	[Header("~ Stats ~")]
	public Stats stats = new Stats();

	[Header("~ Misc ~")]
	[Tooltip("EditorOnly. Allows the game to load if offline")]
	[SerializeField]
	private bool m_DebugAllowOffline;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onLevelWillStart;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onLevelIntroDidEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onLevelDidEnd;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onLevelTimeExtended;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private LevelResultStateWillShow onLevelResultStateWillShow;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onOvertimeStarted;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onPlayerDidBail;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onPlayerDidRespawn;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action onFTUXCompleted;

	[Header("~ Debug ~")]
	[SerializeField]
	private bool m_DebugRunTimerDisabled;

	[SerializeField]
	private bool m_DebugSkipTutorials;

	[SerializeField]
	private bool m_FPSLimitInEditorEnabled;

	[Tooltip("To update, play the game and record the shader variants used during a play session from the editor (under Graphics Settings), save them out as an asset")]
	[SerializeField]
	[Header("~ Warmup Shaders")]
	private ShaderVariantCollection m_WarmupShaders;

	[Header("~ Data ~")]
	[SerializeField]
	[HybridAssetPath("Data/", false, null, HybridAssetPath.ShowMode.BothThemes)]
	private string m_ServerDataPath;

	[SerializeField]
	[Header("~ Theme Setup ~")]
	private ThemeData[] themeData;

	[SerializeField]
	[HideInInspector]
	private int activeThemeDataId;

	[ResManThemePopup]
	[SerializeField]
	private string[] m_ThemesInBuild;

	[Header("~ Track Controller ~")]
	[SerializeField]
	private TrackControllerData m_TrackControllerData;

	[Header("~ States ~")]
	[SerializeField]
	private GameStates.LoadGameStateData m_StateDataLoadGame;

	[SerializeField]
	private GameStates.FrontEndStateData m_StateDataFrontEnd;

	[SerializeField]
	private GameStates.PlayLevelStateData m_StateDataPlayLevel;

	[SerializeField]
	private GameStates.BailStateData m_StateDataBail;

	[SerializeField]
	private GameStates.PlayLevelIntroStateData m_StateDataPlayLevelIntro;

	[SerializeField]
	private GameStates.PauseStateData m_StateDataPause;

	[SerializeField]
	private GameStates.LevelResultStateData m_StateDataLevelResults;

	[SerializeField]
	private RunSuccessfulStateData m_StateDataRunSuccessful;

	[SerializeField]
	private GameStates.ServerSyncStateData m_StateDataServerSync;

	[Header("Tutorial")]
	[SerializeField]
	private TutorialMgr m_UITutorialMgr;

	[Header("Audio")]
	[SerializeField]
	private AudioPoolClip m_BackButtonSound;

	[HideInInspector]
	public bool introTransition = true;

	/// <summary>
	/// Update ignores the Escape key while this is false; Awake turns it on.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool backButtonEnabled;

	/// <summary>
	/// Set by PauseHandler after a long absence and cleared at the start of each sync attempt in
	/// LoadJob.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool ServerSyncPending;

	/// <summary>
	/// Created in Awake; every Push method, lookup and event forwarder below needs it.
	/// </summary>
	private FFStates.StateStack gameStateStack;

	private CameraController cameraController;

	private float restoreCameraHeight;

	private float restoreCameraFiddle;

	private float restoreCameraLR;

	private bool pauseStatus;

	private PauseDelegate pauseCallback;

	/// <summary>
	/// Set through SkipPauseOnNextResume and cleared by every resume in OnApplicationPause.
	/// </summary>
	private bool skipNextPause;

	/// <summary>
	/// Holds a UTC time only between a pause and the next resume; PauseHandler clears it on each
	/// resume.
	/// </summary>
	private DateTime? m_AppBackgroundStartTime;

	/// <summary>
	/// A count of outstanding holders rather than a flag, so nested Add and Release calls balance
	/// out.
	/// </summary>
	private int m_AppBackgroundSyncLockCounter;

	private IPlayerPrefsAdaptor playerPrefsAdaptor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private TrackController m_TrackController;

	private int currentFTUXStateID = -1;

	/// <summary>
	/// Suffix that GetDirectionalBehaviourMode appends to camera behaviour names: "Forwards" or
	/// "InAir".
	/// </summary>
	private string forwardsPostFix = "Forwards";

	private bool forwardsMode = true;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private PlayerDirectionChanged playerDirectionChanged;

	private static DebugPanelSettings debugPanel = new DebugPanelSettings();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GameControllerServerData m_ServerData;

	public GameObject ObjectivesCompleteEffect;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool m_IsLoading;

	/// <summary>
	/// The last base camera mode passed to SetCameraBehaviour; while it is null, SetForwardsMode
	/// leaves the camera alone.
	/// </summary>
	private string startingCameraBehaviour;

	/// <summary>
	/// A lazy cache of the stored "FBLoggedInEver" setting; null means it has not been read yet.
	/// </summary>
	private bool? m_HasFBLoggedInEver;

	/// <summary>
	/// Subscriptions go straight to gameStateStack, so adding a handler before Awake has created
	/// the stack throws a NullReferenceException.
	/// </summary>
	public event FFStates.StateStack.StatePushed OnGameStateWasPushed
	{
		add
		{
			gameStateStack.OnStateWasPushed += value;
		}
		remove
		{
			gameStateStack.OnStateWasPushed -= value;
		}
	}

	public event FFStates.StateStack.StatePopped OnGameStateWillBePopped
	{
		add
		{
			gameStateStack.OnStateWillBePopped += value;
		}
		remove
		{
			gameStateStack.OnStateWillBePopped -= value;
		}
	}

	public bool DebugRunTimerDisabled
	{
		get
		{
			return m_DebugRunTimerDisabled;
		}
	}

	public bool DebugAllowOffline
	{
		get
		{
			return false;
		}
	}

	public AuthenticatedSelnoRelter selnoRelter
	{
		get
		{
			if (SelnoRelterManager.Instance != null)
			{
				// A null key selects the manager's default netter; returns null while no
				// SelnoRelterManager exists.
				return SelnoRelterManager.Instance[(string)null];
			}
			return null;
		}
	}

	[Obsolete("Basebrook dependency from Messagemanager")]
	public bool tutorialComplete
	{
		get
		{
            return true;
		}
	}

	public TutorialMgr UITutorialMgr
	{
		get
		{
			return m_UITutorialMgr;
		}
	}

	public bool BackButtonEnabled
	{
		get
		{
			return backButtonEnabled;
		}
		set
		{
			backButtonEnabled = value;
		}
	}

	/// <summary>
	/// Unlike the other events, this one is combined without Interlocked. Awake subscribes
	/// PauseHandler first, so it runs before any handler added later.
	/// </summary>
	public event PauseDelegate PauseCallback
	{
		add
		{
			pauseCallback = (PauseDelegate)Delegate.Combine(pauseCallback, value);
		}
		remove
		{
			pauseCallback = (PauseDelegate)Delegate.Remove(pauseCallback, value);
		}
	}

	public bool HasInternet
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	public bool IsServerSyncPending
	{
		get
		{
			return ServerSyncPending;
		}
		set
		{
			ServerSyncPending = value;
		}
	}

	/// <summary>
	/// True while at least one AddAppBackgroundSyncLock call has not been matched by a release.
	/// </summary>
	public bool IsAppBackgroundSyncLocked
	{
		get
		{
			return m_AppBackgroundSyncLockCounter > 0;
		}
	}

	[HideInInspector]
	public TrackController TrackController
	{
		get
		{
			return m_TrackController;
		}
	}

	/// <summary>
	/// Only LoadJob assigns this, after it creates the TrackController object, so TrackController
	/// is null until loading reaches that step.
	/// </summary>
	private void SetTrackController(TrackController trackController)
	{
		m_TrackController = trackController;
	}

	public event PlayerDirectionChanged OnPlayerDirectionChanged
	{
		add
		{
			PlayerDirectionChanged playerDirectionChanged = this.playerDirectionChanged;
			PlayerDirectionChanged playerDirectionChanged2;
			do
			{
				playerDirectionChanged2 = playerDirectionChanged;
				playerDirectionChanged = Interlocked.CompareExchange(ref this.playerDirectionChanged, (PlayerDirectionChanged)Delegate.Combine(playerDirectionChanged2, value), playerDirectionChanged);
			}
			while ((object)playerDirectionChanged != playerDirectionChanged2);
		}
		remove
		{
			PlayerDirectionChanged playerDirectionChanged = this.playerDirectionChanged;
			PlayerDirectionChanged playerDirectionChanged2;
			do
			{
				playerDirectionChanged2 = playerDirectionChanged;
				playerDirectionChanged = Interlocked.CompareExchange(ref this.playerDirectionChanged, (PlayerDirectionChanged)Delegate.Remove(playerDirectionChanged2, value), playerDirectionChanged);
			}
			while ((object)playerDirectionChanged != playerDirectionChanged2);
		}
	}

	public GameControllerServerData ServerData
	{
		get
		{
			return m_ServerData;
		}
	}

	private void SetServerData(GameControllerServerData serverData)
	{
		m_ServerData = serverData;
	}

	/// <summary>
	/// This and the following events use the same compare-and-swap loop as CountdownEvent.OnZero;
	/// each is raised by its matching Fire method.
	/// </summary>
	public event Action OnLevelWillStart
	{
		add
		{
			Action action = onLevelWillStart;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelWillStart, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onLevelWillStart;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelWillStart, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnLevelIntroDidEnd
	{
		add
		{
			Action action = onLevelIntroDidEnd;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelIntroDidEnd, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onLevelIntroDidEnd;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelIntroDidEnd, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnLevelDidEnd
	{
		add
		{
			Action action = onLevelDidEnd;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelDidEnd, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onLevelDidEnd;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelDidEnd, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnLevelTimeExtended
	{
		add
		{
			Action action = onLevelTimeExtended;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelTimeExtended, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onLevelTimeExtended;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onLevelTimeExtended, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event LevelResultStateWillShow OnLevelResultStateWillShow
	{
		add
		{
			LevelResultStateWillShow levelResultStateWillShow = onLevelResultStateWillShow;
			LevelResultStateWillShow levelResultStateWillShow2;
			do
			{
				levelResultStateWillShow2 = levelResultStateWillShow;
				levelResultStateWillShow = Interlocked.CompareExchange(ref onLevelResultStateWillShow, (LevelResultStateWillShow)Delegate.Combine(levelResultStateWillShow2, value), levelResultStateWillShow);
			}
			while ((object)levelResultStateWillShow != levelResultStateWillShow2);
		}
		remove
		{
			LevelResultStateWillShow levelResultStateWillShow = onLevelResultStateWillShow;
			LevelResultStateWillShow levelResultStateWillShow2;
			do
			{
				levelResultStateWillShow2 = levelResultStateWillShow;
				levelResultStateWillShow = Interlocked.CompareExchange(ref onLevelResultStateWillShow, (LevelResultStateWillShow)Delegate.Remove(levelResultStateWillShow2, value), levelResultStateWillShow);
			}
			while ((object)levelResultStateWillShow != levelResultStateWillShow2);
		}
	}

	public event Action OnOvertimeStarted
	{
		add
		{
			Action action = onOvertimeStarted;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onOvertimeStarted, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onOvertimeStarted;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onOvertimeStarted, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnPlayerDidBail
	{
		add
		{
			Action action = onPlayerDidBail;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onPlayerDidBail, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onPlayerDidBail;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onPlayerDidBail, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnPlayerDidRespawn
	{
		add
		{
			Action action = onPlayerDidRespawn;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onPlayerDidRespawn, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onPlayerDidRespawn;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onPlayerDidRespawn, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	public event Action OnFTUXCompleted
	{
		add
		{
			Action action = onFTUXCompleted;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onFTUXCompleted, (Action)Delegate.Combine(action2, value), action);
			}
			while ((object)action != action2);
		}
		remove
		{
			Action action = onFTUXCompleted;
			Action action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onFTUXCompleted, (Action)Delegate.Remove(action2, value), action);
			}
			while ((object)action != action2);
		}
	}

	/// <summary>
	/// Runs before Start: it builds the state stack and hooks pause handling, so other components
	/// may subscribe to the state events from their own Start.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		// Seeds Unity's random generator from the current millisecond, so the seed is always one
		// of 1000 values between 0 and 999.
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		Debug.Log("ExLog GameController Awake");
		MoonBug component = GetComponent<MoonBug>();
		component.m_State = MoonBug.eBehaviors.Initialized;
		component.enabled = false;
		m_DebugAllowOffline = false;
		// The states live under a new "GameStateContainer" child object, whose transform is handed
		// to the StateStack.
		Transform transform = new GameObject("GameStateContainer").transform;
		Generic.ObjectAttach(transform, base.transform);
		gameStateStack = new FFStates.StateStack(transform);
		BackButtonEnabled = true;
		// Makes PauseHandler receive every change of pause status sent out by OnApplicationPause.
		pauseCallback += PauseHandler;
	}

	/// <summary>
	/// Order matters: the camera, resource manager, theme indexes, stats and localisation are set
	/// up before the load state is pushed, and UI.Instance.BeginGame runs last.
	/// </summary>
	public void Start()
	{
		TrackLogger.Instance.Logger = new MoonBugLogHandler(null, Application.isEditor);
		SetPlayerPrefBasedOnDeviceOrientation();
		playerPrefsAdaptor = new UserBasePlayerPrefsAdaptor<User>();
		SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.OnValuesUpdated += ResetAndReloadServerOverridesForNetworkChange;
		Time.timeScale = 1f;
		cameraController = CameraController.Instance;
		// Assumes both CameraController.Instance and PlayerController.Instance already exist when
		// Start runs.
		cameraController.focusTransform = PlayerController.Instance.m_MiderelTransformRoot;
		// Picks the "Tall" camera variant for screens whose width-to-height ratio is at or below
		// the threshold, for example 1024x768 gives 1.333, which chooses Tall, while 1920x1080
		// gives 1.778, which does not.
		if ((float)Screen.width / (float)Screen.height <= 1.4666667f)
		{
			cameraController.SetBehvaiourVariant("Tall");
			MoonBug.Log("TallScreenCameraMode", Application.isEditor);
		}
		// "userStartTime" is written only when GetSetting finds no stored value, so it keeps the
		// time of the first launch.
		long setting = 0L;
		if (!User.Instance.GetSetting("userStartTime", out setting))
		{
			MoonBug.Log(string.Format("User activated game at {0}", DateTime.Now.ToShortTimeString()), false);
			User.Instance.SetSetting("userStartTime", SelnoRelTime.UtcNowMillis);
		}
		// The resource manager must exist before LoadThemeIndex is called for each unique theme
		// name of the active ThemeData.
		ResourceMan.ResMan.Instance = new ResourceMan.ResMan(false);
		StringBuilder stringBuilder = new StringBuilder();
		List<string> uniqueThemeNames = GetActiveThemeData().GetUniqueThemeNames();
		for (int i = 0; i < uniqueThemeNames.Count; i++)
		{
			ResourceMan.ResMan.Instance.LoadThemeIndex(uniqueThemeNames[i]);
			stringBuilder.Append(uniqueThemeNames[i]);
			stringBuilder.Append(" - ");
		}
		stats.LoadStats();
		MessageManager.Instance.SetTutorialComplete(true);
		Debug.Log("exLog Adding OnConnectionUp" + ((ConnectivityMonitor.Primary != null) ? "true" : "false"));
		// OnConnectionUp runs on every connection-up event, not only the first one, and restores
		// the Facebook session each time.
		ConnectivityMonitor.Primary.OnConnectionUp += OnConnectionUp;
		LocalisationManager.Instance.Init();
		SelnoRelWWWSpool.MaintenancePendingMessage = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MaintenancePendingMessage);
		SelnoRelWWWSpool.MaintenanceActiveMessage = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.MaintenanceActiveMessage);
		// These two hooks keep m_ServerData in step with the hybrid assets, cleared before they
		// unload and reloaded once they are loaded.
		HybridAssetMgr.Instance.OnHyrbidAssetsWillUnload += m_ServerDataUnload;
		HybridAssetMgr.Instance.OnHyrbidAssetsWereLoaded += m_ServerDataLoaded;
		Debug.Log("exLog GameController Cleared old assests " + ((UI.Instance != null) ? "true" : "false"));
		// The load state receives StartServerSyncWrapper, which chooses the next states to push.
		gameStateStack.PushState(GameStates.LoadGameState.CreateState(this, gameStateStack, m_StateDataLoadGame, StartServerSyncWrapper));
		MoonBug.ApplicationData(BuildMetricsData.eMetrics.None, string.Format("Client Version: " + BuildConfig.GetData("ClientVersion"), new object[0]));
		UI.Instance.BeginGame();
	}

	private void m_ServerDataUnload()
	{
		SetServerData(null);
	}

	/// <summary>
	/// LoadAsset yields null when the path cannot be loaded; the error is only logged, so
	/// ServerData stays null and StartFTUXifNew, which reads ServerData.SkipTutorial, would then
	/// throw.
	/// </summary>
	private void m_ServerDataLoaded()
	{
		SetServerData(HybridAssetMgr.Instance.LoadAsset<GameControllerServerData>(m_ServerDataPath));
		if (m_ServerData == null)
		{
			Debug.LogError("Failed to load: " + m_ServerDataPath);
		}
	}

	private void m_ServerSyncComplete()
	{
	}

	private void m_ServerSyncFailed()
	{
		Debug.LogWarning("Server Sync Failed. Maintenance State can't be handled.");
	}

	/// <summary>
	/// Escape is checked on key release and only when a state is on the stack; the top state then
	/// handles the back action. UpdateStates runs every frame whether or not the key was pressed.
	/// </summary>
	private void Update()
	{
		if (BackButtonEnabled && Input.GetKeyUp(KeyCode.Escape) && (bool)GetTopGameState())
		{
			m_BackButtonSound.PlayClip();
			GetTopGameState().OnBackButton();
		}
		gameStateStack.UpdateStates();
	}

	/// <summary>
	/// Returns the most recently pushed state.
	/// </summary>
	public GameStates.GameStateBase GetTopGameState()
	{
		return (GameStates.GameStateBase)gameStateStack.Peek();
	}

	public GameStates.GameStateBase GetFirstActiveState(Type gameStateType)
	{
		return (GameStates.GameStateBase)gameStateStack.GetFirstState(gameStateType);
	}

	/// <summary>
	/// Looks the state up by its exact type and casts the result through FFStates.State to T.
	/// </summary>
	public T GetFirstActiveState<T>() where T : GameStates.GameStateBase
	{
		return (T)(FFStates.State)gameStateStack.GetFirstState(typeof(T));
	}

	public bool IsGameStateActive(GameStates.GameStateBase state)
	{
		return gameStateStack.Contains(state);
	}

	public bool IsGameStateActive<T>() where T : GameStates.GameStateBase
	{
		return gameStateStack.Contains(typeof(T));
	}

	public bool IsGameStateActive(Type state)
	{
		return gameStateStack.Contains(state);
	}

	/// <summary>
	/// Losing focus is treated as a pause, and regaining it as a resume.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		OnApplicationPause(!hasFocus);
	}

	/// <summary>
	/// Focus and pause events often arrive in pairs, and pauseStatus makes sure the callback runs
	/// only when the status actually changes, so a focus loss followed by a pause notifies handlers
	/// once.
	/// </summary>
	private void OnApplicationPause(bool pauseOn)
	{
		// A pause is always handled, but a resume is ignored while a takeover ad is active, so
		// pauseStatus stays true until a later resume arrives once the ad has closed.
		if (pauseOn || !MiderelAdverts.Instance.isTakeoverAdActive)
		{
			Debug.Log("OnApplicationPause: " + pauseOn);
			if (this.pauseStatus != pauseOn)
			{
				Debug.Log("changed pause status");
				this.pauseStatus = pauseOn;
				if (pauseCallback != null)
				{
					Debug.Log("invoke pause");
					pauseCallback(this.pauseStatus);
				}
			}
		}
		// skipNextPause is cleared on every resume, including one ignored because of an ad.
		if (!pauseOn)
		{
			skipNextPause = false;
		}
	}

	/// <summary>
	/// When pausing, this saves stats and records the UTC start time. When resuming, it decides
	/// whether the time away calls for a server sync.
	/// </summary>
	private void PauseHandler(bool pauseStatus)
	{
		if ((bool)GetTopGameState())
		{
			GetTopGameState().OnApplicationPaused(pauseStatus);
		}
		if (pauseStatus)
		{
			stats.SaveStats();
			m_AppBackgroundStartTime = DateTime.UtcNow;
			return;
		}
		if (!IsAppBackgroundSyncLocked)
		{
			// If the start time is missing on resume, meaning no pause was recorded, a sync is
			// requested anyway.
			DateTime? appBackgroundStartTime = m_AppBackgroundStartTime;
			if (appBackgroundStartTime.HasValue)
			{
				TimeSpan value = DateTime.UtcNow - m_AppBackgroundStartTime.Value;
				// Uses the absolute elapsed time, so a clock that moved backwards by 40 s still
				// counts as 40 s away.
				double num = ((!(value.TotalSeconds >= 0.0)) ? (0.0 - value.TotalSeconds) : value.TotalSeconds);
				if (Mathf.Abs((float)num) >= (float)m_ServerSyncMinAppBackgroundTime)
				{
					Debug.Log(string.Format("App has been backgrounded for: {0}, app needs restart", value));
					ServerSyncPending = true;
				}
			}
			else
			{
				Debug.LogError("Unexpected spool state...");
				ServerSyncPending = true;
			}
		}
		else
		{
			MoonBugHelper.Log("App would have restart but sync is locked!");
		}
		// Cleared on every resume path, so the next resume measures from a fresh pause.
		m_AppBackgroundStartTime = null;
	}

	private void DebugChangeLogSettings()
	{
		debugPanel.visible = !debugPanel.visible;
	}

	/// <summary>
	/// GUI.Window callback that shows the current sleep timeout and target frame rate.
	/// </summary>
	private void DrawDebugPanel(int windowID)
	{
		// A sleepTimeout of -1 (SleepTimeout.NeverSleep) is shown as a fixed label instead of a
		// number.
		GUILayout.Label(string.Format("SleepTimeout = {0}", (Screen.sleepTimeout != -1) ? Screen.sleepTimeout.ToString() : "<VarianceExpected>"));
		GUILayout.Label(string.Format("TargetFrameRate = {0}", Application.targetFrameRate));
		GUILayout.Space(4f);
		if (GUILayout.Button("Close"))
		{
			debugPanel.visible = false;
		}
		// Called after the controls, so the Close button gets its clicks before the window's drag
		// area does.
		GUI.DragWindow();
	}

	public void SkipPauseOnNextResume(bool skip)
	{
		skipNextPause = skip;
	}

	/// <summary>
	/// Returns one identifier for each themeData entry, in inspector order.
	/// </summary>
	public string[] GetThemeDataIdentifiers()
	{
		string[] array = new string[themeData.Length];
		int i;
		for (i = 0; i < themeData.Length; i++)
		{
			array[i] = themeData[i].identifier;
		}
		return array;
	}

	public List<string> GetUsedThemeNamesForBuild()
	{
		return new List<string>(m_ThemesInBuild);
	}

	/// <summary>
	/// activeThemeDataId indexes themeData directly, so an id outside the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public ThemeData GetActiveThemeData()
	{
		return themeData[activeThemeDataId];
	}

	public void AddAppBackgroundSyncLock()
	{
		m_AppBackgroundSyncLockCounter++;
		MoonBugHelper.Log("AppBackgroundSyncLock: Acquired lock, counter: " + m_AppBackgroundSyncLockCounter);
	}

	/// <summary>
	/// Releasing with no lock held does not let the counter go negative; it logs an error and
	/// leaves the counter at 0.
	/// </summary>
	public void ReleaseAppBackgroundSyncLock()
	{
		if (m_AppBackgroundSyncLockCounter > 0)
		{
			m_AppBackgroundSyncLockCounter--;
			MoonBugHelper.Log("AppBackgroundSyncLock: Released lock, counter: " + m_AppBackgroundSyncLockCounter);
		}
		else
		{
			Debug.LogError("AppBackgroundSyncLock: You attempted to release too many locks");
		}
	}

	public IEnumerator RegisterForPushNotifications(float waitTime = 10f)
	{
		yield return null;
	}

	/// <summary>
	/// Writes two lowercase hex digits per byte, for example {0x0A, 0xFF} gives "0aff". A null
	/// array throws.
	/// </summary>
	public static string ByteArrayToString(byte[] ba)
	{
		StringBuilder hex = new StringBuilder(ba.Length * 2);
		byte[] array = ba;
		foreach (byte b in array)
		{
			hex.AppendFormat("{0:x2}", b);
		}
		return hex.ToString();
	}

	public bool isLoading
	{
		get
		{
			return m_IsLoading;
		}
	}

	private void SetisLoading(bool in_bool)
	{
		m_IsLoading = in_bool;
	}

	/// <summary>
	/// These three strings are User setting keys; IsFTUXComplete and StartFTUXifNew read them, so
	/// changing one loses the progress already stored under it.
	/// </summary>
	private string HasFtuxKey()
	{
		return "keyHasDoneFTUX}%1lb=eUYn1>f25k11fq";
	}

	private string TutorialSkipKey()
	{
		return "keyHasDoneTutorials}%1lb=eUYn1>f25k11fq";
	}

	private string TutorialsRunKey()
	{
		return "keyHasRunTutorials}%1lb=eUYn1>f25k11fq";
	}

	/// <summary>
	/// Loading coroutine: it reports progress from 0 to 1 through callProgress and then calls
	/// callComplete. Each step waits for the one before it, and the whole run uses yields rather
	/// than threads.
	/// </summary>
	[DebuggerHidden]
	public IEnumerator LoadJob(YieldTimer timer, Action callComplete, Action<float> callProgress = null)
	{
		SetisLoading(true);
		if (callProgress != null)
		{
			callProgress(0f);
		}
		// Waits at least one frame before starting performance detection.
		int startFrame = Time.frameCount;
		while (Time.frameCount - startFrame < 1)
		{
			yield return null;
		}
		SingletonMonoBehaviour<PerformanceDetector>.Instance.calculatePerformanceLevel();
		while (!SingletonMonoBehaviour<PerformanceDetector>.Instance.isComplete)
		{
			yield return null;
		}
		bool localisationChecked = false;
		DateTime loadStartTime = DateTime.Now;
		// The localisation check runs in the background; its result is used only at the end to
		// decide on a short extra wait.
		LocalisationManager.Instance.CheckOnlineLocalisation(delegate(bool success)
		{
			localisationChecked = true;
		});
		SingletonMonoBehaviour<ValteriaStaticCacheMgr>.Instance.Initialise();
		bool cacheChanged = false;
		ServerSyncJob.eResult? syncResult;
		// Repeats the full sync with no limit while the result is Failed or was never reported,
		// resetting the loading bar and the pending flag on each pass. Because the inner job is
		// stepped with MoveNext, its yields pass through to Unity.
		while (true)
		{
			UISingletonScreen<LoadingScreen>.Instance.ResetLoadingProgress();
			GameController.Instance.IsServerSyncPending = false;
			syncResult = null;
			IEnumerator syncJob = ServerSyncJob.Job(delegate(float progress)
			{
				if (callProgress != null)
				{
					callProgress(progress);
				}
			}, delegate(ServerSyncJob.eResult result)
			{
				syncResult = result;
			}, GameController.Instance.DebugAllowOffline);
			while (syncJob.MoveNext())
			{
				yield return syncJob.Current;
			}
			// Exits only once the callback has set a result other than Failed.
			if (syncResult.HasValue && syncResult.Value != ServerSyncJob.eResult.Failed)
			{
				break;
			}
		}
		// Only CompletedCacheChanged and CompletedNoChanges are expected here; any other value is
		// logged as an error, and loading continues.
		if (syncResult.Value == ServerSyncJob.eResult.CompletedCacheChanged)
		{
			cacheChanged = true;
		}
		else if (syncResult.Value == ServerSyncJob.eResult.CompletedNoChanges)
		{
			cacheChanged = false;
		}
		else
		{
			Debug.LogError("Unexpected server sync result: " + syncResult.Value);
		}
		// After the sync, the assets are loaded and the managers are initialised in this order.
		// StartFTUXifNew reads ServerData, which m_ServerDataLoaded fills when the hybrid asset
		// manager reports its assets as loaded.
		HybridAssetMgr.Instance.LoadAssets();
		SingletonMonoBehaviour<XPManager>.Instance.Initialise();
		SingletonMonoBehaviour<CardManager>.Instance.Initialise();
		CompetitionController.Instance.Initialise();
		LeaderboardController.Instance.Initialise();
		StartFTUXifNew();
		CompetitionController.Instance.LoadCompetition();
		PlayerController.Instance.m_PlayerEffectsMgr.InitialisePools();
		SetTrackController(new GameObject("TrackController").AddComponent<TrackController>());
		bool trackReady = false;
		// Loading cannot continue without a current competition, because the track is built from
		// its TrackLevel, so this throws instead of yielding.
		if (CompetitionController.Instance.CurrentCompetition == null)
		{
			throw new Exception("No current competition");
		}
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		// Initialise must run before StartInitController. The second callback sets trackReady, and
		// the loop below polls it once per frame.
		TrackController.Initialise(m_TrackControllerData);
		TrackController.StartInitController(CompetitionController.Instance.CurrentCompetition.TrackLevel, delegate(float progress)
		{
			if (callProgress != null)
			{
				callProgress(progress);
			}
		}, delegate
		{
			trackReady = true;
		});
		while (!trackReady)
		{
			yield return null;
		}
		Debug.Log("Track controller initialised in: " + stopwatch.Elapsed.TotalSeconds);
		// If localisation has not answered yet and fewer than 5 s have passed since the check
		// started, loading waits 0.5 s once more. For example, at 3 s it waits, and at 6 s it goes
		// straight on. It does not wait again even if the check is still pending.
		if (!localisationChecked)
		{
			TimeSpan elapsed = DateTime.Now - loadStartTime;
			if (elapsed.TotalSeconds < 5.0)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		if (callProgress != null)
		{
			callProgress(1f);
		}
		// After reporting full progress, two more frames pass before callComplete runs.
		for (int i = 0; i < 2; i++)
		{
			yield return 0;
		}
		if (callComplete != null)
		{
			callComplete();
		}
	}

	/// <summary>
	/// Returns true when either the FTUX key or the tutorials-run key is stored as true; a key that
	/// is not stored counts as false.
	/// </summary>
	public bool IsFTUXComplete()
	{
		bool setting = false;
		User.Instance.GetSetting(HasFtuxKey(), out setting);
		bool setting2 = false;
		User.Instance.GetSetting(TutorialsRunKey(), out setting2);
		return setting || setting2;
	}

	private Vector3 ForwardsGetter()
	{
		return PlayerController.Instance.m_MiderelTransform.position;
	}

	/// <summary>
	/// The track level asks ForwardsGetter for the player's live position. The seed is passed on
	/// with the loaded level, and the tracks and player are then placed from the newly built nodes.
	/// </summary>
	public void AddLoadedTracklevelTracks(int seed)
	{
		m_TrackController.StartLevel(new TrackLevelState.PlayerPosition(ForwardsGetter), m_TrackController.LoadedLevel, seed);
		SetupTracksAndPlayer();
	}

	/// <summary>
	/// Places the player at a random start point from the track controller and takes its direction.
	/// If there is no start point, the player goes to the root track node, facing forwards. The
	/// respawn point is set to the same spot, and the zone effect comes from the root node's theme
	/// context.
	/// </summary>
	private void SetupTracksAndPlayer()
	{
		TrackNode trackNode = m_TrackController.TrackBuilder.currentNode.FindRoot();
		StartObjectTrackView startObjectTrackView = m_TrackController.SelectRandomStartPoint();
		Vector3 vector;
		if ((bool)startObjectTrackView)
		{
			vector = startObjectTrackView.transform.position;
			SetForwardsMode(startObjectTrackView.Data.ForwardsDirection, true, false);
			// A start position with x below -0.01 is snapped to x = 0; small negatives down to
			// -0.01 are kept.
			if (vector.x < -0.01f)
			{
				MoonBugHelper.LogError("StartOffset was OUT OF MESH! Adjusting it");
				vector.x = 0f;
			}
		}
		else
		{
			Debug.LogError("No start node found at level zero " + m_TrackController.LoadedLevel.name, m_TrackController.LoadedLevel);
			vector = trackNode.transform.position;
			SetForwardsMode(true, true, false);
		}
		// Position and respawn both use ForwardsMode, which SetForwardsMode has just set in either
		// branch.
		PlayerController.Instance.SetPositionAndOrientation(vector, ForwardsMode);
		PlayerController.Instance.SetRespawnPoint(vector, ForwardsMode);
		string zoneName = EffectsManager.Instance.FindZoneName(trackNode.themeContext);
		EffectsManager.Instance.DoEffect(zoneName);
	}

	public void UpdateMusicMainMenu()
	{
		ValteriaMusicController.Instance.Play("mysterymansmenu_vers_1", false);
	}

	public bool ForwardsMode
	{
		get
		{
			return forwardsMode;
		}
	}

	[ContextMenu("Toggle Forwards-Reverse")]
	public void TogglePlayerDirection()
	{
		SetForwardsMode(!ForwardsMode);
	}

	/// <summary>
	/// Changes the direction the player faces. The camera is updated only when doUpdateMode is set
	/// and a base camera behaviour was chosen earlier, and listeners hear about it only when the
	/// value actually changed. For example, going from forwards to false sets the postfix to
	/// "InAir", reapplies the behaviour, rotates the root by 180 degrees and calls listeners with
	/// false.
	/// </summary>
	public void SetForwardsMode(bool value, bool doUpdateMode = true, bool useSmoothTransition = true)
	{
		// The change is worked out before forwardsMode is overwritten; computing it afterwards
		// would always give false.
		bool flag = ForwardsMode != value;
		forwardsMode = value;
		if (startingCameraBehaviour != null)
		{
			if (doUpdateMode)
			{
				SetCameraForwardsMode(ForwardsMode);
				SetCameraBehaviour(startingCameraBehaviour, useSmoothTransition);
			}
		}
		// The rotation is applied even when the value did not change, so calling this again also
		// restores a root that was rotated elsewhere.
		PlayerController.Instance.m_MiderelTransformRoot.rotation = (ForwardsMode ? Quaternion.identity : Quaternion.Euler(0f, 180f, 0f));
		if (flag && this.playerDirectionChanged != null)
		{
			this.playerDirectionChanged(ForwardsMode);
		}
	}

	/// <summary>
	/// Only the postfix changes here; the camera picks it up on the next SetCameraBehaviour call.
	/// </summary>
	public void SetCameraForwardsMode(bool isForwards)
	{
		forwardsPostFix = ((!isForwards) ? "InAir" : "Forwards");
	}

	/// <summary>
	/// Nothing happens, and startingCameraBehaviour is not stored, while there is no
	/// cameraController.
	/// </summary>
	public void SetCameraBehaviour(string cameraMode, bool smooth = true)
	{
		if ((bool)cameraController)
		{
			startingCameraBehaviour = cameraMode;
			cameraController.BeginUse(GetDirectionalBehaviourMode(cameraMode), smooth);
		}
	}

	public void SetCameraBehaviour(string cameraMode, float duration)
	{
		if ((bool)cameraController)
		{
			startingCameraBehaviour = cameraMode;
			cameraController.BeginUse(GetDirectionalBehaviourMode(cameraMode), duration);
		}
	}

	/// <summary>
	/// Tries the directional variant first. For example, "Run" with the postfix "Forwards" becomes
	/// "RunForwards" when the camera has that behaviour, and otherwise plain "Run" is used.
	/// </summary>
	private string GetDirectionalBehaviourMode(string baseMode)
	{
		string text = string.Format("{0}{1}", baseMode, forwardsPostFix);
		if (cameraController.HasBehaviour(text))
		{
			return text;
		}
		return baseMode;
	}

	public Camera GetCurrentCamera()
	{
		return cameraController.mainCamera;
	}

	private void SetPlayerPrefBasedOnDeviceOrientation()
	{
	}

	/// <summary>
	/// The first read loads the stored value, or false when none is stored. The setter reads
	/// through the getter so the cache is filled before comparing, and it writes the setting only
	/// when the value changes.
	/// </summary>
	public bool hasFBLoggedInEver
	{
		get
		{
			if (!m_HasFBLoggedInEver.HasValue)
			{
				bool value = false;
				if (User.Instance.GetSetting("FBLoggedInEver", out value))
				{
					m_HasFBLoggedInEver = value;
				}
				else
				{
					m_HasFBLoggedInEver = false;
				}
			}
			return m_HasFBLoggedInEver.Value;
		}
		set
		{
			if (value != hasFBLoggedInEver)
			{
				m_HasFBLoggedInEver = value;
				User.Instance.SetSetting("FBLoggedInEver", value);
			}
		}
	}

	/// <summary>
	/// Returns true only on the first connection that was ever recorded, and false on every later
	/// one, because it sets hasFBLoggedInEver at the same time.
	/// </summary>
	public bool FacebookConnected()
	{
		MoonBug.Log("FacebookConnected", false);
		if (!hasFBLoggedInEver)
		{
			hasFBLoggedInEver = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs validation on every ThemeData entry.
	/// </summary>
	public void RunValidation()
	{
		for (int i = 0; i < themeData.Length; i++)
		{
			themeData[i].RunValidation();
		}
	}

	/// <summary>
	/// Pops one state at a time until the stack is empty, so each state goes through the stack's
	/// normal pop handling.
	/// </summary>
	public void PopAllStates()
	{
		while (gameStateStack.Count > 0)
		{
			gameStateStack.PopState();
		}
	}

	public void PushFrontendState()
	{
		gameStateStack.PushState(GameStates.FrontEndState.CreateState(gameStateStack, m_StateDataFrontEnd));
	}

	public void PushServerSyncState(Action syncEventComplete)
	{
		gameStateStack.PushState(GameStates.ServerSyncState.CreateState(gameStateStack, m_StateDataServerSync, syncEventComplete));
	}

	/// <summary>
	/// With no args, it builds them from the current competition and the stored leaderboard high
	/// score, using 0 when there is none. Objective notifications are cleared before the state is
	/// created, so earlier notifications do not carry over.
	/// </summary>
	public GameStates.PlayLevelState PushPlayLevelState(GameStates.PlayLevelState.Args args = null)
	{
		if (args == null)
		{
			long highScore;
			if (!LeaderboardController.Instance.GetLeaderboardHighScore(CompetitionController.Instance.CurrentCompetition.LeaderboardId, out highScore))
			{
				highScore = 0L;
			}
			args = new GameStates.PlayLevelState.Args(CompetitionController.Instance.CurrentCompetition, highScore);
		}
		HUDEndlessPage.Instance.ObjectiveNotificationController.ClearNotifications();
		GameStates.PlayLevelState playLevelState = GameStates.PlayLevelState.CreateState(args, this, gameStateStack, m_StateDataPlayLevel);
		gameStateStack.PushState(playLevelState);
		return playLevelState;
	}

	public GameStates.PlayLevelIntroState PushPlayLevelIntroState()
	{
		GameStates.PlayLevelIntroState playLevelIntroState = GameStates.PlayLevelIntroState.Create(gameStateStack, m_StateDataPlayLevelIntro);
		gameStateStack.PushState(playLevelIntroState);
		return playLevelIntroState;
	}

	/// <summary>
	/// If the top state is not a play-level or intro state, an error is logged but the pause state
	/// is pushed anyway.
	/// </summary>
	public void PushPauseState()
	{
		if (!(GetTopGameState() is GameStates.PlayLevelState) && !(GetTopGameState() is GameStates.PlayLevelIntroState))
		{
			Debug.LogError("Push play level or play level intro state first! Instead " + GetTopGameState().GetType());
		}
		gameStateStack.PushState(GameStates.PauseState.CreateState(gameStateStack, m_StateDataPause));
	}

	public void PushLevelResultsState(LevelResults levelResults)
	{
		gameStateStack.PushState(GameStates.LevelResultState.CreateState(gameStateStack, m_StateDataLevelResults, levelResults));
	}

	public void PushRunSuccessfulState(Action callBack)
	{
		gameStateStack.PushState(GameStates.RunSuccessfulState.Create(gameStateStack, m_StateDataRunSuccessful, callBack));
	}

	public void PushBailedState(GameStates.BailState.BailStateCompleted bailCompletion = null)
	{
		gameStateStack.PushState(GameStates.BailState.CreateState(gameStateStack, m_StateDataBail, bailCompletion));
	}

	/// <summary>
	/// Each Fire method calls its event only when there are subscribers, so raising an event that
	/// nobody listens to does nothing.
	/// </summary>
	public void FireOnLevelWillStart()
	{
		if (onLevelWillStart != null)
		{
			onLevelWillStart();
		}
	}

	public void FireOnLevelIntroDidEnd()
	{
		if (onLevelIntroDidEnd != null)
		{
			onLevelIntroDidEnd();
		}
	}

	public void FireOnLevelDidEnd()
	{
		if (onLevelDidEnd != null)
		{
			onLevelDidEnd();
		}
	}

	public void FireOnLevelTimeExtended()
	{
		if (onLevelTimeExtended != null)
		{
			onLevelTimeExtended();
		}
	}

	public void FireOnLevelResultStateWillShow(LevelResults levelResults)
	{
		if (onLevelResultStateWillShow != null)
		{
			onLevelResultStateWillShow(levelResults);
		}
	}

	public void FireOnPlayerDidBail()
	{
		if (onPlayerDidBail != null)
		{
			onPlayerDidBail();
		}
	}

	public void FireOnPlayerDidRespawn()
	{
		if (onPlayerDidRespawn != null)
		{
			onPlayerDidRespawn();
		}
	}

	public void FireOnOvertimeStarted()
	{
		if (onOvertimeStarted != null)
		{
			onOvertimeStarted();
		}
	}

	public void FireFTUXCompleted()
	{
		if (onFTUXCompleted != null)
		{
			onFTUXCompleted();
		}
	}

	/// <summary>
	/// If FTUX was never completed and tutorials are allowed, or were already chosen on an earlier
	/// launch, this starts the eight listed tutorials and stores the skip key. Otherwise it just
	/// marks FTUX as done. Auto-run tutorials start in every case.
	/// </summary>
	private void StartFTUXifNew()
	{
		bool setting = false;
		User.Instance.GetSetting(HasFtuxKey(), out setting);
		bool setting2 = false;
		User.Instance.GetSetting(TutorialSkipKey(), out setting2);
		if (!setting)
		{
			// Once TutorialSkipKey has been stored, a later launch that still lacks the FTUX key
			// takes this branch again, even if m_DebugSkipTutorials or ServerData.SkipTutorial has
			// since been turned on.
			if (setting2 || (!m_DebugSkipTutorials && !ServerData.SkipTutorial))
			{
				// Each name is looked up as a tutorial preference key and passed to
				// TryStartTutorial in this order.
				string[] array = new string[8] { "TutorialOnboardingComplete", "TutorialRunEnd", "TutorialRunStart", "TutorialSprint", "TutorialOvertime", "TutorialJumpTrick", "TutorialObstacleRace", "TutorialPerfectLanding" };
				TutorialMgr uITutorialMgr = GameController.Instance.UITutorialMgr;
				for (int i = 0; i < array.Length; i++)
				{
					TutorialMgr.TutorialEntry tutorialEntry = uITutorialMgr.FindTutorialEntryByPrefKey(array[i]);
					uITutorialMgr.TryStartTutorial(tutorialEntry);
				}
				User.Instance.SetSetting(TutorialSkipKey(), true);
			}
			else
			{
				User.Instance.SetSetting(HasFtuxKey(), true);
			}
		}
		GameController.Instance.UITutorialMgr.StartAutoRunTutorials();
	}

	/// <summary>
	/// Subscribed in Start to the global config's update event; it asks MessageManager to refresh
	/// its server overrides, passing true.
	/// </summary>
	private static void ResetAndReloadServerOverridesForNetworkChange()
	{
		SingletonMonoBehaviour<MessageManager>.Instance.TryUpdateServerOverrides(true);
	}

	/// <summary>
	/// Runs each time the primary connectivity monitor reports a connection. It starts the
	/// push-registration coroutine and restores the Facebook session, which reports back to
	/// OnFacebookServerConnectionCompleted.
	/// </summary>
	private void OnConnectionUp(BasicSelnoRelter netter)
	{
		StartCoroutine(RegisterForPushNotifications());
		FacebookLoginManager.Singleton.RestoreFacebookSession(selnoRelter, OnFacebookServerConnectionCompleted);
	}

	/// <summary>
	/// When the "StartInLevel" tutorial flag is set, the play-level state is pushed first and its
	/// intro on top, so the intro runs above the level. Otherwise the front end is pushed.
	/// </summary>
	private void StartServerSyncWrapper()
	{
		if (SingletonMonoBehaviour<TutorialFlagMgr>.Instance.GetFlag("StartInLevel"))
		{
			PushPlayLevelState();
			PushPlayLevelIntroState();
		}
		else
		{
			PushFrontendState();
		}
	}

	/// <summary>
	/// The connection is recorded only when both the response and its inner response are present,
	/// while bulletins are requested either way.
	/// </summary>
	private void OnFacebookServerConnectionCompleted(ConnectFacebook response)
	{
		Debug.Log("LoggedIn");
		if (response != null && response.selnorelResponse != null)
		{
			FacebookConnected();
			StartCoroutine(RegisterForPushNotifications(0f));
		}
		SingletonMonoBehaviour<BulletinManager>.Instance.RequestBulletins(0L);
	}
}
