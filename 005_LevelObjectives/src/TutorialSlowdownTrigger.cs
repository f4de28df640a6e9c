/*
 * Runs one tutorial step from a trigger volume. When the player enters under the configured
 * direction and count rules, it builds a RequirementState for the chosen action and moves it from
 * WaitingForPause to WaitingForInput, then to Idle. Update polls the state each frame. While input
 * is awaited it eases Time.timeScale down along a curve, until the action happens, the wait times
 * out, the player leaves the trigger or the component is disabled. SetSubState always ends the old
 * substate before beginning the new one, so jump locks, event subscriptions and forced input
 * methods are released in pairs. Success plays audio, eases time back up in a coroutine and shows
 * panels after delays; failure resets the time scale to 1 at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using FFPooledAudio;

/// <summary>
/// OnTriggerEnter and OnTriggerExit need a collider on the same object, so Unity adds one with this
/// component.
/// </summary>
[RequireComponent(typeof(Collider))]
public class TutorialSlowdownTrigger : MonoBehaviour
{
	/// <summary>
	/// Each eRequirement state should implement it's own RequirementState class.
	/// A RequirementState is constructed for each active trigger when OnEnter is called and
	/// Update is called each frame until the trigger end conditions. 
	/// Each RequirementState has TWO SubStates:
	/// 1) Pause Activation Time: Briefly pauses the game once the desired conditional state has been reached.
	/// 2) Wait for Input: Waits for player interaction before resuming game - 
	/// 					once any action is completed, the trigger is restored
	/// </summary>
	public enum eRequirement
	{
		/// <summary>
		/// InstantiateStateFor maps each value to a state class: the three trick values to
		/// AirTrickState or GrindTrickState, Manual to ManualTrickState, both jump values to
		/// JumpState and SpeedUp to CharacterActionState.
		/// </summary>
		GrindTrick,
		AirTrick,
		AirTrickQuarterpipe,
		Manual,
		JumpCharge,
		JumpRelease,
		SpeedUp,
	}
	
	/// <summary>
	/// Compared in OnTriggerEnter against DirectionEnabled.EvaluateIsSameDirection for this
	/// transform and the game's forwards mode; All skips that check.
	/// </summary>
	public enum eDirection
	{
		All,
		SameAsPlayer,
		OppositeToPlayer
	}
	
	[SerializeField] private eRequirement m_Requirement;
	/// <summary>
	/// Becomes useDirectionalInput for the trick states, which then force the trick input method to
	/// one direction while input is awaited.
	/// </summary>
	[SerializeField] private bool m_LockSwipeDirection = false;
	[SerializeField] private InputController.State m_LockedSwipeDirection;
	/// <summary>
	/// When true, the direction comes from the loadout slot holding m_CardNameForLoadoutDirection
	/// instead of m_LockedSwipeDirection.
	/// </summary>
	[SerializeField] private bool m_UseLoadoutForSwipeDir = false;
	/// <summary>
	/// When this text key is non-empty, GetSwipeDirection runs on every start, for every
	/// requirement, even when m_UseLoadoutForSwipeDir is false, so an unmatched card still logs an
	/// error.
	/// </summary>
	[UILocalisation]
	[SerializeField] private string m_CardNameForLoadoutDirection;
	
	[SerializeField] private FFSoundMarker m_TutorialStageCompleteAudio;
	
	/// <summary>
	/// Applied through SetVelocity in StartTutorial; the SpeedUp state later treats a target
	/// velocity above 10.1 as success.
	/// </summary>
	[Header("Player Speed"), SerializeField] private bool m_SetPlayerSpeed = true;
	[SerializeField] private float m_TargetPlayerSpeed = 10f;
	/// <summary>
	/// Shown when the input wait begins, and hidden on success only if m_HidePanelOnComplete is
	/// set.
	/// </summary>
	[FormerlySerializedAs("m_PanelToDisplay"), SerializeField] private string m_InitialPanelToDisplay;
	[SerializeField] private bool m_HidePanelOnComplete = false;
	/// <summary>
	/// Passed to Invoke, which counts scaled time, so the slow-motion ease-out stretches this delay
	/// in real seconds.
	/// </summary>
	[SerializeField] private float m_SuccessPanelDelay = 0f;
	[SerializeField] private string m_SuccessPanelToDisplay;
	
	/// <summary>
	/// Delay before RestoreNotifications on success; every end also schedules
	/// EnableObjectiveNotifications after kTutorialTriggerResetDelay.
	/// </summary>
	[Header("Notificaitons"), SerializeField] private float m_MissionNotificationDelay = 3.5f;

	/// <summary>
	/// Runs from 1 down to 0 over normalised time, sampled with SubStateUnscaledTime /
	/// m_EaseInTime. With 0.5s, at 0.25s the symmetric curve gives 0.5, so time runs at half speed.
	/// </summary>
	[Header("Slowdown"), SerializeField] private AnimationCurve m_EaseInTimeCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
	[SerializeField] private float m_EaseInTime = 0.5f;
	
	/// <summary>
	/// Runs from 0 up to 1, sampled by TutorialSucceededSloMo over m_EaseOutTime unscaled seconds.
	/// </summary>
	[SerializeField] private AnimationCurve m_EaseOutTimeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField] private float m_EaseOutTime = 1.0f;
	private float kTutorialTriggerResetDelay = 3f;
	
	/// <summary>
	/// Floor for both curves; Update and the coroutine also take float.Epsilon in the Max, so a
	/// zero or negative setting still never yields a time scale of 0.
	/// </summary>
	[SerializeField] private float m_MinTimeScale = 0.005f;
	/// <summary>
	/// Counted in unscaled seconds of WaitingForInput only, excluding any time spent in the game's
	/// pause state; the WaitingForPause substate has no timeout.
	/// </summary>
	[Tooltip("A fallback incase they don't perform the desired action"), SerializeField] private float m_MaxInputWaitTime = 15f;
	
	[Header("Trigger Restrictions"), Tooltip("How many times should the player pass into it before triggering"), SerializeField] 
	private int m_MinTriggerCount = 0;
	[Tooltip("If Zero, this will trigger infinitely"), SerializeField]
	private int m_TotalTriggerCount = 0;
	[SerializeField] private eDirection m_TriggerDirectionRequirement = eDirection.All;
	/// <summary>
	/// With min 2 and total 3, entry 1 is ignored, entries 2 to 5 start the tutorial and entry 6
	/// onward is rejected. Min 0 lets the first entry start it.
	/// </summary>
	private int MaxTriggerCount { get { return m_MinTriggerCount + m_TotalTriggerCount; } }
	
	/// <summary>
	/// Base for one requirement. It holds the current substate and the unscaled seconds spent in
	/// it; the trigger reads both each frame.
	/// </summary>
	public abstract class RequirementState
	{
		public enum eSubState
		{
			Idle,
			WaitingForPause,
			WaitingForInput,
		}
		
		public eSubState SubState { get; private set; }
		public float SubStateUnscaledTime { get; private set; }
		
		/// <summary>
		/// The enum's default makes Idle the first SubState, so the first call ends Idle, which
		/// every subclass ignores. EndSubState still sees the old SubState and BeginSubState the
		/// new one, as the subclasses that switch on SubState rely on.
		/// </summary>
		public void SetSubState(eSubState subState)
		{
			EndSubState(SubState);
			SubState = subState;
			SubStateUnscaledTime = 0f;
			BeginSubState(subState);
		}
		
		public virtual void Update()
		{
			// Freezing the timer during the pause state stops a menu pause from advancing both the
			// ease-in and the input timeout.
			if (!SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PauseState>())
			{
				SubStateUnscaledTime += Time.unscaledDeltaTime;
			}
		}
		
		public abstract void BeginSubState(eSubState newState);
		public abstract void EndSubState(eSubState currentState);
		
		public abstract bool IsSubStateComplete();
	}

	/// <summary>
	/// Shared trick handling: during WaitingForInput the player cannot jump and OnTrickBegan
	/// receives trick events. Both are undone when that substate ends, including when EndTutorial
	/// moves to Idle.
	/// </summary>
	public abstract class TrickState : RequirementState
	{
		public override void BeginSubState (eSubState newState)
		{
			switch (newState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				SingletonMonoBehaviour<PlayerController>.Instance.AddJumpLock();
				SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan += OnTrickBegan;
				break;
			}
		}
		
		public override void EndSubState (eSubState currentState)
		{
			switch (currentState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				SingletonMonoBehaviour<PlayerController>.Instance.ReleaseJumpLock();
				SingletonMonoBehaviour<TrickController>.Instance.OnTrickBegan -= OnTrickBegan;
				break;
			}
		}
		
		public abstract void OnTrickBegan(TrickController.TrickDef trickDef);
	}
	
	public class AirTrickState : TrickState
	{
		private InputController.State m_Direction;
		
		private bool m_IsQuarterpipe;
		private bool m_AirTrickComplete;
		private bool m_UseDirectionalInput;
		private bool m_SwipeInputControlHelpShown = false;
		
		/// <summary>
		/// Count serves as "no direction known" and is checked in IsSubStateComplete.
		/// </summary>
		public AirTrickState(bool isQuarterpipe, bool useDirectionalInput, InputController.State direction = InputController.State.Count)
		{
			m_Direction = direction;
			m_UseDirectionalInput = useDirectionalInput;
			m_IsQuarterpipe = isQuarterpipe;
		}
		
		public override void BeginSubState (eSubState newState)
		{
			base.BeginSubState (newState);
			
			// RestoreAllInputMethods in EndSubState undoes this forced input method.
			if ((newState == eSubState.WaitingForInput) && m_UseDirectionalInput)
			{
				SingletonMonoBehaviour<TrickController>.Instance.ForceSelectInputMethod(m_Direction);
			}
		}
		
		/// <summary>
		/// Any air trick completes the step, whatever its direction.
		/// </summary>
		public override void OnTrickBegan (TrickController.TrickDef trickDef)
		{
			if (trickDef.TrickData.Type == TrickData.TrickType.Air)
			{
				m_AirTrickComplete = true;
			}
		}
		
		public override bool IsSubStateComplete ()
		{
			var activeTrick = SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick;
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				// Freeze detection once the directional air trick has been selected
				if(m_SwipeInputControlHelpShown)
					return false;

				// If we need a specific trick, wait until its direction is known
				if (m_UseDirectionalInput && m_Direction == InputController.State.Count)
				{
					// Reached when directional input is wanted but no direction could be resolved,
					// for example when the loadout lookup returned Count; the pause then never
					// starts.
					return false;
				}
				
				// Once they've selected an air trick in the key direction, stop detecting.  
				if (m_UseDirectionalInput && activeTrick != null && activeTrick.TrickData.Type == TrickData.TrickType.Air && activeTrick.InputTrigger == m_Direction)
				{
					// Latched: from here on WaitingForPause never completes, so this attempt ends
					// only by leaving the trigger or being disabled.
					m_SwipeInputControlHelpShown = true;

					return false;
				}

				// Otherwise, we can trigger the pause mode as soon as they're airborne. 
				if (m_IsQuarterpipe)
				{
					// On a quarterpipe the pause needs both a jump in progress and the trick
					// window being open.
					return (SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress &&
					SingletonMonoBehaviour<QuarterPipeController>.Instance.WithinTrickWindow);
				}
				else
				{
					// Elsewhere the pause starts while airborne and still rising.
					return (!SingletonMonoBehaviour<PlayerController>.Instance.OnGround && !SingletonMonoBehaviour<PlayerController>.Instance.Descending);
				}
			case eSubState.WaitingForInput:
				if (m_AirTrickComplete)
				{
					return true;
				}

				// Once they've been put into input mode and there's an active trick, they've triggered all we need. 
				if (activeTrick != null)
				{
					return true;
				}
					
				return false;
			case eSubState.Idle:
				return true;
			}
			
			// Reached only for a substate value the switch does not name.
			throw new InvalidOperationException("Unimplemented eSubState query: " + SubState);
		}
		
		public override void EndSubState (eSubState currentState)
		{
			// The base call releases the jump lock and the event first, then all input methods are
			// restored.
			base.EndSubState (currentState);
			if (currentState == eSubState.WaitingForInput)
			{
				SingletonMonoBehaviour<TrickController>.Instance.RestoreAllInputMethods();
			}
		}
	}
	
	public class GrindTrickState : TrickState
	{
		private InputController.State m_Direction;
		private bool m_UseDirectionalInput;
		private bool m_GrindTrickComplete;
		
		public GrindTrickState(bool useDirectionalInput, InputController.State direction)
		{
			m_UseDirectionalInput = useDirectionalInput;
			m_Direction = direction;
		}
		
		public override void BeginSubState (eSubState newState)
		{
			base.BeginSubState (newState);
			if ((newState == eSubState.WaitingForInput) && m_UseDirectionalInput)
			{
				SingletonMonoBehaviour<TrickController>.Instance.ForceSelectInputMethod(m_Direction);
			}
		}
		
		public override void OnTrickBegan (TrickController.TrickDef trickDef)
		{
			// Succeeds on a grind trick whose card is not the default grind trick card.
			if (IsGrindPrintBoardTrick(trickDef) && trickDef.TrickData.Type == TrickData.TrickType.Grind)
			{
				m_GrindTrickComplete = true;
			}
		}
		
		private bool IsGrindPrintBoardTrick(TrickController.TrickDef def)
		{
			if (def.CardDefinition == SingletonMonoBehaviour<TrickController>.Instance.DefaultGrindTrickCard)
			{
				return false;
			}
			return def.TrickData.Type == TrickData.TrickType.Grind;
		}
		
		public override bool IsSubStateComplete ()
		{
			var activeTrick = SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick;
			
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				// Unlike AirTrickState, this blocks the pause for a Count direction even when
				// m_UseDirectionalInput is false.
				if (m_Direction == InputController.State.Count)
				{
					return false;
				}
				// Pauses once the player is grounded and grinding.
				return (SingletonMonoBehaviour<PlayerController>.Instance.OnGround && SingletonMonoBehaviour<PlayerController>.Instance.GrindState);
			case eSubState.WaitingForInput:
				if (m_GrindTrickComplete)
				{
					return true;
				}
				
				// Either a matching trick event arrived or one is active now.
				return (activeTrick != null && IsGrindPrintBoardTrick(activeTrick));
			case eSubState.Idle:
				return true;
			}
			
			throw new InvalidOperationException("Unimplemented eSubState query: " + SubState);
		}
	}
	
	/// <summary>
	/// Supports only SpeedUp; the constructor throws for any other action.
	/// </summary>
	public class CharacterActionState : RequirementState
	{
		private bool m_ActionOccurred;
		private PlayerController.eAction m_CharacterAction;

		public CharacterActionState(PlayerController.eAction action)
		{
			if (action != PlayerController.eAction.SpeedUp)
			{
				throw new NotSupportedException();
			}
			
			m_CharacterAction = action;
		}
		
		public override void BeginSubState (eSubState newState)
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				if (m_CharacterAction == PlayerController.eAction.SpeedUp)
				{
					SingletonMonoBehaviour<PlayerController>.Instance.AddJumpLock();
				}
				
				SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += OnActionCallback;
				break;
			}
		}

		public override void EndSubState (eSubState currentState)
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				if (m_CharacterAction == PlayerController.eAction.SpeedUp)
				{
					SingletonMonoBehaviour<PlayerController>.Instance.ReleaseJumpLock();
				}
				
				SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback -= OnActionCallback;
				break;
			}
		}
		
		private void OnActionCallback (PlayerController.eAction action)
		{
			if (action == m_CharacterAction)
			{
				m_ActionOccurred = true;
			}
		}
		
		public override bool IsSubStateComplete ()
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				// Pauses when grounded and not grinding.
				return SingletonMonoBehaviour<PlayerController>.Instance.OnGround && !SingletonMonoBehaviour<PlayerController>.Instance.GrindState;
			case eSubState.WaitingForInput:
				// With the default m_TargetPlayerSpeed of 10 set at start, any speed-up past 10.1
				// passes even without a callback.
				if (m_CharacterAction == PlayerController.eAction.SpeedUp && SingletonMonoBehaviour<PlayerController>.Instance.TargetVelocity > 10.1f)
				{
					return true;
				}
				return m_ActionOccurred;
			}
			
			throw new InvalidOperationException("Unimplemented eSubState query: " + SubState);
		}
	}

	/// <summary>
	/// Unlike the other trick states, it listens for Land actions during WaitingForPause; the base
	/// still handles the WaitingForInput jump lock and trick event.
	/// </summary>
	public class ManualTrickState : TrickState
	{
		private bool m_ManualCompleteFlag;
		private bool m_ManualTrickComplete;
		
		public ManualTrickState()
		{
		}
		
		public override void BeginSubState (eSubState newState)
		{
			base.BeginSubState (newState);
			if (newState == eSubState.WaitingForPause)
			{
				// Cleared on every entry, so only a landing during this substate starts the pause.
				m_ManualTrickComplete = false;
				SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += OnActionCallback;
				Debug.Log("MANUAL: Wating for land, pre manual");
			}
		}
		
		public override void EndSubState (eSubState currentState)
		{
			base.EndSubState (currentState);
			if (currentState == eSubState.WaitingForPause)
			{
				SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback -= OnActionCallback;
			}
		}
		
		public override bool IsSubStateComplete ()
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				// Pauses on the first Land action not made while grinding; the current ground
				// state is not checked.
				return m_ManualTrickComplete;
			case eSubState.WaitingForInput:
				if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null)
				{
					// An active non-manual trick returns false here even if m_ManualCompleteFlag
					// is already set.
					return SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Manual;
				}
				
				return m_ManualCompleteFlag;
			}
			
			// Idle falls through to false, unlike the other states.
			return false;
		}
		
		private void OnActionCallback (PlayerController.eAction action)
		{
			if (action == PlayerController.eAction.Land && !SingletonMonoBehaviour<PlayerController>.Instance.GrindState)
			{
				m_ManualTrickComplete = true;
			}
		}
		
		public override void OnTrickBegan (TrickController.TrickDef trickDef)
		{
			if (trickDef.TrickData.Type == TrickData.TrickType.Manual)
			{
				m_ManualCompleteFlag = true;
			}
		}
	}

	/// <summary>
	/// Release waits for a Jump action callback; Charge instead polls HoldJumpPressed in Update.
	/// </summary>
	public class JumpState : RequirementState
	{
		public enum eJumpType
		{
			Release,
			Charge
		}
		
		private eJumpType m_JumpType;
		private bool m_JumpComplete;

		public JumpState(eJumpType type)
		{
			m_JumpType = type;
		}
		
		public override void BeginSubState (eSubState newState)
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				if (m_JumpType == eJumpType.Release)
				{
					SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += OnActionCallback;
				}
				break;
			}
		}

		public override void EndSubState (eSubState currentState)
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				break;
			case eSubState.WaitingForInput:
				if (m_JumpType == eJumpType.Release)
				{
					SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback -= OnActionCallback;
				}
				break;
			}
		}

		private void OnActionCallback (PlayerController.eAction action)
		{
			if (action == PlayerController.eAction.Jump)
			{
				m_JumpComplete = true;
			}
		}

		public override void Update ()
		{
			base.Update ();

			if (SubState == eSubState.WaitingForInput)
			{
				// Clear the input controller whilst waiting for the jump.
				SingletonMonoBehaviour<PlayerController>.Instance.InputController.Reset();
				
				if (m_JumpType == eJumpType.Charge && !m_JumpComplete && SingletonMonoBehaviour<PlayerController>.Instance.HoldJumpPressed)
				{
					// They've clicked and held.
					m_JumpComplete = true;
				}
			}
		}

		public override bool IsSubStateComplete ()
		{
			switch (SubState)
			{
			case eSubState.WaitingForPause:
				// Pauses as soon as the player is on the ground.
				return SingletonMonoBehaviour<PlayerController>.Instance.OnGround;
			case eSubState.WaitingForInput:
				return m_JumpComplete;
			}

			throw new InvalidOperationException("Unimplemented eSubState query: " + SubState);
		}
	}
	
	/// <summary>
	/// Zeroed in OnEnable and raised only for entries that pass the direction filter while no
	/// tutorial is active.
	/// </summary>
	private int m_TriggerCount;
	/// <summary>
	/// Null means no tutorial is running; EndTutorial sets it to null before any success effects
	/// start.
	/// </summary>
	private RequirementState m_ActiveState;
	
	/// <summary>
	/// Kept so the ease-out coroutine can be stopped with the time scale reset to 1.
	/// </summary>
	private Coroutine m_StateModifyRoutine;
	
	public bool IsTutorialActive { get { return m_ActiveState != null; } }
	
	private void Awake()
	{
		
	}
	
	private void OnEnable()
	{
		m_TriggerCount = 0;
	}
	
	private void OnDisable()
	{
		// Ending as a failure resets the time scale and releases the state's locks and
		// subscriptions.
		if (IsTutorialActive)
		{
			// To avoid floating notifications in certain restricted cases
			UISingletonScreen<HUDEndlessPage>.Instance.ObjectiveNotificationController.EnableNotifications();
			
			EndTutorial(false);
		}
		StopTutorialModifyRoutine();
		
		StopCoroutine("ShowSuccessPanelInvoked");
	}
	
	private void OnTriggerEnter(Collider c)
	{
		if (!IsTutorialActive)
		{
			bool directFacing = DirectionEnabled.EvaluateIsSameDirection(transform, SingletonMonoBehaviour<GameController>.Instance.ForwardsMode);
			if (m_TriggerDirectionRequirement == eDirection.SameAsPlayer && !directFacing)
			{
				return;
			}
			else if (m_TriggerDirectionRequirement == eDirection.OppositeToPlayer && directFacing)
			{
				return;
			}
			
			// Raised before the count checks, so entries rejected for being too early or too many
			// still count.
			++m_TriggerCount;
			if (m_TriggerCount < m_MinTriggerCount)
			{
				MoonBugHelper.Log("Not enough trigger counts yet to activate!");
				return;
			}
			else
			{
				if (m_TotalTriggerCount > 0 && m_TriggerCount > MaxTriggerCount)
				{
					MoonBugHelper.Log("Too many trigger counts already activated!");
					return;
				}
			}
			
			// It is not already in progress
			StartTutorial();
		}
	}
	
	/// <summary>
	/// Gets the direction of the given trick card used when a directional req has been met
	/// </summary>
	/// <param name="textKey"></param>
	/// <returns></returns>
	public static InputController.State GetSwipeDirection(string textKey)
	{
		var trickCard = SingletonMonoBehaviour<CardManager>.Instance.GetCardByTextKey(textKey) as TrickCardDefinition;
		
		var cardLoadoutController = SingletonMonoBehaviour<CardLoadoutController>.Instance;
		
		// Slots are tried in the order Up, Right, Down, Left, checking the air and grind loadouts
		// together; the first match wins.
		if (cardLoadoutController.Loadouts.AirTricks.UpTrickCard == trickCard ||
		    cardLoadoutController.Loadouts.GrindTricks.UpTrickCard == trickCard)
		{
			return InputController.State.Up;
		}
		
		if (cardLoadoutController.Loadouts.AirTricks.RightTrickCard == trickCard ||
		    cardLoadoutController.Loadouts.GrindTricks.RightTrickCard == trickCard)
		{
			return InputController.State.Right;
		}
		
		if (cardLoadoutController.Loadouts.AirTricks.DownTrickCard == trickCard ||
		    cardLoadoutController.Loadouts.GrindTricks.DownTrickCard == trickCard)
		{
			return InputController.State.Down;
		}
		
		if (cardLoadoutController.Loadouts.AirTricks.LeftTrickCard == trickCard ||
		    cardLoadoutController.Loadouts.GrindTricks.LeftTrickCard == trickCard)
		{
			return InputController.State.Left;
		}
		
		Debug.LogError(string.Format("No card in player loadout matching {0} (card: {1})", textKey, trickCard));

		// Count tells the trick states that no direction was found.
		return InputController.State.Count;
	}
	
	
	private RequirementState InstantiateStateFor(eRequirement req)
	{
		var direction = InputController.State.Count;
		if (!string.IsNullOrEmpty(m_CardNameForLoadoutDirection))
		{
			direction = GetSwipeDirection(m_CardNameForLoadoutDirection);
		}
		
		switch (req)
		{
		case eRequirement.AirTrick:
			// All three trick requirements use the same choice between the loadout direction and
			// the locked direction.
			return new AirTrickState(isQuarterpipe: false, useDirectionalInput: m_LockSwipeDirection, direction: 
			             (m_UseLoadoutForSwipeDir ? direction : m_LockedSwipeDirection));
		case eRequirement.AirTrickQuarterpipe:
			return new AirTrickState(isQuarterpipe: true, useDirectionalInput: m_LockSwipeDirection, direction:
			             (m_UseLoadoutForSwipeDir ? direction : m_LockedSwipeDirection));
		case eRequirement.GrindTrick:
			return new GrindTrickState(useDirectionalInput: m_LockSwipeDirection, direction: 
			             (m_UseLoadoutForSwipeDir ? direction : m_LockedSwipeDirection));
		case eRequirement.Manual:
			return new ManualTrickState();
		case eRequirement.JumpRelease:
			return new JumpState(JumpState.eJumpType.Release);
		case eRequirement.JumpCharge:
			return new JumpState(JumpState.eJumpType.Charge);
		case eRequirement.SpeedUp:
			return new CharacterActionState(PlayerController.eAction.SpeedUp);
		}
		// Thrown for any enum value the switch does not name.
		throw new ArgumentOutOfRangeException("req");
	}
	
	private void OnTriggerExit(Collider c)
	{
		// Leaving while a step is running is a failure in either substate. After success
		// m_ActiveState is already null, so leaving does not cut the ease-out short.
		if (IsTutorialActive)
		{
			EndTutorial(false);
		}
	}
	
	public void StartTutorial()
	{
		if (m_SetPlayerSpeed)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.SetVelocity(m_TargetPlayerSpeed);
		}
		
		// Clears any forced input method before the new state may force its own.
		SingletonMonoBehaviour<TrickController>.Instance.RestoreAllInputMethods();
		
		UISingletonScreen<HUDEndlessPage>.Instance.ObjectiveNotificationController.DisableNotifications();
		
		// Stops a previous success ease-out, resetting the time scale, so it cannot fight the new
		// ease-in.
		StopTutorialModifyRoutine();

		m_ActiveState = InstantiateStateFor(m_Requirement);
		// The time scale stays unchanged until WaitingForPause completes.
		m_ActiveState.SetSubState(RequirementState.eSubState.WaitingForPause);
	}
	
	/// <summary>
	/// Also runnable from the component's context menu in the editor.
	/// </summary>
	[ContextMenu("Fire Tap")]
	public void ShowSuccessPanelInvoked()
	{
		if (!string.IsNullOrEmpty(m_SuccessPanelToDisplay))
		{
			SingletonMonoBehaviour<TutorialPanelController>.Instance.TutorialDisplay(m_SuccessPanelToDisplay, true);
		}
		
		if (!string.IsNullOrEmpty(m_InitialPanelToDisplay) && m_HidePanelOnComplete)
		{
			SingletonMonoBehaviour<TutorialPanelController>.Instance.TutorialDisplay(m_InitialPanelToDisplay, false);
		}
	}
	
	private void RestoreNotifications()
	{
		UISingletonScreen<HUDEndlessPage>.Instance.ObjectiveNotificationController.EnableNotifications();
	}

	private void EndTutorial(bool completed)
	{
		if (m_ActiveState == null)
		{
			return;
		}
		
		// Moving to Idle runs EndSubState for the current substate, so locks, events and forced
		// input methods are released before the reference is dropped.
		m_ActiveState.SetSubState(RequirementState.eSubState.Idle);
		m_ActiveState = null;

		if (completed)
		{
			Invoke("RestoreNotifications", m_MissionNotificationDelay);
			
			m_TutorialStageCompleteAudio.Play();

			// The ease-out curve starts at 0, so the first frame is floored at m_MinTimeScale.
			// With m_EaseOutTime 1, after 0.5 unscaled seconds the time scale is 0.5.
			m_StateModifyRoutine = StartCoroutine(TutorialSucceededSloMo());
			Invoke("ShowSuccessPanelInvoked", m_SuccessPanelDelay);
		}
		else
		{
			// A failure jumps straight back to normal speed, with no ease-out.
			Time.timeScale = 1f;
			
			StopTutorialModifyRoutine();
		}
		
		// Runs on every end; on success it comes 0.5s before RestoreNotifications with the default
		// values.
		Invoke("EnableObjectiveNotifications", kTutorialTriggerResetDelay);
	}
	
	private void EnableObjectiveNotifications()
	{
		UISingletonScreen<HUDEndlessPage>.Instance.ObjectiveNotificationController.EnableNotifications();
	}

	public void Update()
	{
		if (m_ActiveState != null)
		{
			m_ActiveState.Update();

			switch (m_ActiveState.SubState)
			{
			case RequirementState.eSubState.WaitingForPause:
				if (m_ActiveState.IsSubStateComplete())
				{
					// The ease-in timer restarts at 0 here, since SetSubState resets
					// SubStateUnscaledTime.
					m_ActiveState.SetSubState(RequirementState.eSubState.WaitingForInput);

					ShowInitialPanel();
				}
				break;
			case RequirementState.eSubState.WaitingForInput:
				if (!SingletonMonoBehaviour<GameController>.Instance.IsGameStateActive<GameStates.PauseState>())
				{
					// Recomputed each frame. With m_EaseInTime 0.5, the time scale goes from 1 to
					// 0.5 at 0.25s, then to the 0.005 floor from 0.5s on. The pause state leaves
					// it untouched.
					Time.timeScale = Mathf.Max(float.Epsilon, m_MinTimeScale, m_EaseInTimeCurve.Evaluate(m_ActiveState.SubStateUnscaledTime / m_EaseInTime));
				}
				// The timeout is checked first, so an action finished on the same frame the wait
				// runs out counts as a failure.
				if (m_ActiveState.SubStateUnscaledTime > m_MaxInputWaitTime)
				{
					EndTutorial(false);
				}
				else if (m_ActiveState.IsSubStateComplete())
				{
					EndTutorial(true);
				}
				break;
			}
		}
	}
	
	private void ShowInitialPanel()
	{
		if (!string.IsNullOrEmpty(m_InitialPanelToDisplay))
		{
			SingletonMonoBehaviour<TutorialPanelController>.Instance.TutorialDisplay(m_InitialPanelToDisplay, true);
		}
	}
	
	/// <summary>
	/// Slo-mo effect at the end of the tutorial, to allow the player to take notice of the trick.
	/// </summary>
	private IEnumerator TutorialSucceededSloMo()
	{
		// Unscaled time is used because the scaled clock is nearly stopped at the start.
		float unscaledBrakeStartTime = Time.unscaledTime;

		while (Time.unscaledTime < unscaledBrakeStartTime + m_EaseOutTime)
		{
			Time.timeScale = Mathf.Max(float.Epsilon, m_MinTimeScale, m_EaseOutTimeCurve.Evaluate((Time.unscaledTime - unscaledBrakeStartTime) / m_EaseOutTime));
			yield return null;
		}
		
		// The last loop frame may leave the time scale below 1, so it is set exactly here.
		Time.timeScale = 1.0f;
	}

	private void StopTutorialModifyRoutine()
	{
		// The time scale is reset only while a handle is held; the handle stays set after the
		// coroutine finishes on its own.
		if (m_StateModifyRoutine != null)
		{
			StopCoroutine(m_StateModifyRoutine);
			Time.timeScale = 1.0f;
			m_StateModifyRoutine = null;
		}
	}
}
