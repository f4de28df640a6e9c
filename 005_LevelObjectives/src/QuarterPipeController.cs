/*
 * Drives the player through a quarter-pipe ramp run. A trigger collider hands off to
 * StartQuarterPipe, which creates an iterator that Update advances by hand once per frame, not
 * through StartCoroutine. The iterator first waits until the player reaches the ramp's entry face.
 * Then, each frame, it reads normalized animation time from the current QuarterPipeState to set
 * the trick-window flags, handle jump-button releases, raise the animation transform and blend
 * animation weights and speeds. A release too early sets a delayed bail that LateUpdate carries
 * out, while a later release scales an extension height and a speed boost after the ramp. The
 * helpers at the end track ascent height for perfect air and manage a reusable effect object, its
 * colour and its particle bursts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Inherits singleton access from SingletonMonoBehaviour; the public window flags are rewritten
/// every frame of a run and cleared when a run starts and ends.
/// </summary>
public class QuarterPipeController : SingletonMonoBehaviour<QuarterPipeController>
{
	/// <summary>
	/// Fetched from the player on the first StartQuarterPipe and reused for every later run; it is
	/// handed to each state's BeginState.
	/// </summary>
	private AnimationManager m_AnimationManager;
	[SerializeField] private bool m_DebugForceTransfer;

	[Header("Jump Anim")]
	[SerializeField] private AnimationClip m_JumpTransfer;
	[SerializeField] private AnimationClip m_JumpReverse;

	[Tooltip("Curve used to blend between the jump transfer anim and the Jump reverse anim. Only used if a jump is triggered during the quarterpipe")]
	[UnityEngine.Serialization.FormerlySerializedAs("m_TempBlend")]
	[SerializeField] private AnimationCurve m_JumpTypeAnimBlend;

	[SerializeField, Tooltip("Jump Anim weight over the Animationmanager anims")]
	private AnimationCurve m_JumpEntryExitBlend;

	[Header("Entry/Exit AnimationMgr anims strength")]
	[UnityEngine.Serialization.FormerlySerializedAs("m_RampAnimMasterBlend")]
	[SerializeField] private AnimationCurve m_EntryAnimBlend;
	[SerializeField] private AnimationCurve m_ExitAnimsBlend;

	[SerializeField, Tooltip(" If jump is triggered before this point in the animation the player will bail.")]
	private float m_JumpTimeNormBail = 0.05f; // Input within this time causes a bail
	[SerializeField, Tooltip(" If jump is triggered before this point in the animation the player will do a change direction jump")]
	private float m_JumpTimeNormPerfect = 0.4f; // Input within this time causes a flip the other way

	[Header("Jump Timing")]
	[SerializeField] private float m_AudioTriggerTime;

	[SerializeField, Tooltip("Normalized time through the animation in which air tricks are enabled")]
	private Vector2 m_AirEnabledNormalizedWindow;

	[Header("Jump Extension")]
	[SerializeField] private AnimationCurve m_RampAnimJumpHeightCurve;
	[SerializeField] private AnimationCurve m_SteppedTransferHeightCurve;
	[SerializeField] private AnimationCurve m_RevSteppedTransferHeightCurve;
	/// <summary>
	/// Replaces the speed curve while a transfer is being done.
	/// </summary>
	[SerializeField] private AnimationCurve m_SteppedTranferSpeedCurve;

	[SerializeField] private QuarterPipeState m_DebugQuarterPipeState;
	/// <summary>
	/// Height in world units the animation transform rises at full curve and a bonus scalar of 1;
	/// also the divisor that turns a trigger's own extension height into a bonus scalar.
	/// </summary>
	[SerializeField] private float m_ExtensionHeight;
	/// <summary>
	/// Animation speed target reached when the bonus scalar is 1 and the speed curve evaluates to
	/// 1.
	/// </summary>
	[SerializeField] private float m_RampAnimMinSpeed;
	/// <summary>
	/// A release at or after this normalized time earns no velocity-match bonus; a release before
	/// it, but past the bail time, does.
	/// </summary>
	[SerializeField] private float m_NormalizedCutOff;
	[Header("Camera")]
	[SerializeField, Tooltip("At what point in the animation to restore the camera")]
	private float m_JumpTimeNormCameraExit = 0.75f; // The Normalized time through the animation to conclude the camera movement

	[SerializeField] private float m_PerfectAirHangTime = 1.0f;
	[SerializeField] private Color m_PerfectAirEffectAscendingColor = new Color( 0.5f, 0.9f, 1.0f, 0.5f );
	[SerializeField] private Color m_PerfectAirEffectSuccessColor = new Color( 1.0f, 1.0f, 0.0f, 0.5f );
	[SerializeField] private Color m_PerfectAirEffectFailColor = new Color( 1.0f, 0.0f, 0.0f, 0.5f );

	[Header("Base Speed Ramp")]
	[SerializeField] private AnimationCurve m_BaseVelocityMatch;
	/// <summary>
	/// Boost length at a bonus scalar of 1; smaller bonuses shorten it proportionally.
	/// </summary>
	[SerializeField] private float m_SpeedBoostDuration;
	
	[Header("Misc")]
	[SerializeField] private PhysicMaterial m_RampSurface;

	[Header ( "Perfect Air Effect Settings" )]
	[SerializeField] private bool m_EnablePerfectAirSystem = false; // Enable/disable the perfect air system
	[SerializeField] private bool m_ShowPerfectAirDebugs = false; // Enable/disable debugs
	[SerializeField] private GameObject m_PerfectAirEffectPrefab;
	[SerializeField] private FFPooledAudio.FFSoundMarker m_SfxPerfectAir;
	[SerializeField] private GameObject m_PerfectAirSuccessParticles;
	[SerializeField] private GameObject m_PerfectAirFailParticles;

	// Public Accessors
	public bool IsJumpInProgress { get { return m_Co_StartQuarterPipe != null; } }

	/// <summary>
	/// Non-null exactly while a run is being stepped. Update advances it and clears it once it
	/// finishes, and ResetJump clears it to abandon a run without running its remaining steps.
	/// </summary>
	private IEnumerator m_Co_StartQuarterPipe;
	/// <summary>
	/// Set inside the iterator when a run must end in a bail, then consumed by LateUpdate so the
	/// bail is raised outside the iterator's own step.
	/// </summary>
	private bool m_DelayedBailIn;
	private Collider m_DelayedBailCollider;
	private Collider m_DebugCollider;

	// These booleans are tracking when the player has passed the correct input window.
	// Keep in mind, trick window doesn't necessarily close when the window in the animation does.
	// If you jump super high off the quarterpipe, the window will close upon reaching the top of the jump, but the trick window will be closed until the player lands
	[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isWithinWindow = false;
	/// <summary>
	/// Set on each frame of a run from the active window bounds, inclusive at both ends.
	/// </summary>
	public bool WithinTrickWindow { get { return isWithinWindow; } private set { isWithinWindow = value; } }

	[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool isOverWindow = false;
	/// <summary>
	/// True from the window's upper bound onward; cleared at the start of each frame of a run and
	/// again when the run ends.
	/// </summary>
	public bool OverWindow { get { return isOverWindow; } private set { isOverWindow = value; } }

	// Current quarter pipe being used
	public QuarterPipeState m_CurrentQuarterPipeState;

	//   Delegates/Events
	public delegate void OnStartQuarterPipe();
	[DebuggerBrowsable ( DebuggerBrowsableState.Never )] private OnStartQuarterPipe OnStartQuarterPipeEvent;
	/// <summary>
	/// The custom accessors combine and remove handlers on the private field, so raising the event
	/// goes through a null check on that field.
	/// </summary>
	public event OnStartQuarterPipe StartingQuarterPipe {
		add { OnStartQuarterPipeEvent = ( OnStartQuarterPipe )System.Delegate.Combine ( OnStartQuarterPipeEvent, value ); }
		remove { OnStartQuarterPipeEvent = ( OnStartQuarterPipe )System.Delegate.Remove ( OnStartQuarterPipeEvent, value ); }
	}
	public delegate void OnEndQuarterPipe();
	[DebuggerBrowsable ( DebuggerBrowsableState.Never )] private OnStartQuarterPipe OnEndQuarterPipeEvent;
	public event OnStartQuarterPipe EndingQuarterPipe {
		add { OnEndQuarterPipeEvent = ( OnStartQuarterPipe )System.Delegate.Combine ( OnEndQuarterPipeEvent, value ); }
		remove { OnEndQuarterPipeEvent = ( OnStartQuarterPipe )System.Delegate.Remove ( OnEndQuarterPipeEvent, value ); }
	}

	// Vars used for calculating the player's air-time and amount of vertical extension
	private bool m_WasLanded = false;
	/// <summary>
	/// Highest rise recorded so far in this run, which TrackAirTime compares against to detect the
	/// turn from ascent to descent.
	/// </summary>
	private float m_AirTimeNormalized = 0.0f;
	private GameObject m_PerfectAirEffectPS;
	private Renderer[] m_PerfectAirEffectEmitterRenderers;

	/*
	=--------------------------------------=
	MonoBehaviour Event Functions
	=--------------------------------------=
	*/ 

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Runs after every Update in the frame, so a bail flagged during this frame's iterator
		// step is raised in the same frame. The flag is then cleared so the bail happens only
		// once.
		if ( m_DelayedBailIn )
		{
			MoonBugHelper.Log( "Delayed bail triggering" );
			PlayerController.Instance.ObstacleHit( "Quarterpipe delayed bailout", m_DelayedBailCollider, true );
			m_DelayedBailIn = false; // Reset the trigger
		}
	}

	void Update () {
		// Each MoveNext runs the iterator to its next yield, so yield return null means resume on
		// the next Update. When MoveNext returns false the run has finished and the field is
		// cleared, which also makes IsJumpInProgress false.
		if ( m_Co_StartQuarterPipe != null && !m_Co_StartQuarterPipe.MoveNext () ) {
			MoonBug.Log ( "quarterpipe coroutine triggered", false );
			m_Co_StartQuarterPipe = null;
		}
	}

	[ContextMenu( "Start Jump" )]
	public void DebugStartQuarterPipe()
	{
		if ( m_DebugCollider != null )
		{
			Destroy(m_DebugCollider.gameObject);
		}
		
		// Builds an inactive collider carrying trigger data so a run can start from the context
		// menu without a ramp. Any earlier one is destroyed first so only one exists, and the
		// iterator destroys it again at the end.
		m_DebugCollider = new GameObject ( "DebugCollider" ).AddComponent<BoxCollider> ();
		m_DebugCollider.gameObject.SetActive(false);
		var data=m_DebugCollider.gameObject.AddComponent<QuarterPipeTriggerData>();
		data.AllowTransfer=true;
		data.State = m_DebugQuarterPipeState;

		// Debug mode skips the wait for the entry plane.
		StartQuarterPipe ( m_DebugCollider, true );
	}

	/*
	=--------------------------------------=
	Higher-order Loop Functions
	=--------------------------------------=
	*/ 

	public void StartQuarterPipe ( Collider collider, bool debugMode = false ) {

		// The window flags are cleared on every call, even one refused below.
		WithinTrickWindow = false;
		OverWindow = false;

		if ( m_Co_StartQuarterPipe == null ) {
			if ( m_AnimationManager == null )
			{
				m_AnimationManager = PlayerController.Instance.m_MiderelAnimationManager;
			}

			// Trigger up up and away perk
			PerkController.Instance.TriggerPerk( typeof( Perk_UpUpAndAway ), null );

			// Creating the iterator runs none of its body; its first step happens on the next
			// Update.
			m_Co_StartQuarterPipe = co_StartQuarterPipe(collider,debugMode);

		} else {
			MoonBug.LogWarning ( "Attempted to start Jump during active jump, canceling attempt", Application.isEditor );
		}

		// notify delegates that we're beginning a jump
		if ( OnStartQuarterPipeEvent != null )
		{
			// Reached whether or not a new run was created above.
			OnStartQuarterPipeEvent ();
		}
	}

	/// <summary>
	/// Returns a point on the collider's bounding-box face that the player is approaching. It takes
	/// the closest point on the box, then pushes z to the max face when the player is at or beyond
	/// the centre in z, otherwise to the min face. Example: bounds z 10 to 14 and a player at z 8
	/// give z 10, while a player at z 15 gives z 14; x and y keep the closest-point values.
	/// </summary>
	private Vector3 FindClosestPointOnEntryPlane(Collider collider, Vector3 position)
	{
		var result=collider.ClosestPointOnBounds(position);
		if(position.z>=collider.bounds.center.z)
		{
			result.z=collider.bounds.max.z;
		}
		else
		{
			result.z=collider.bounds.min.z;
		}

		return result;
	}
	
	/// <summary>
	/// Looks for the data on the collider, then on its parents, then on its children; if none is
	/// found it logs an error and returns null.
	/// </summary>
	private QuarterPipeTriggerData GetTriggerData(Collider collider)
	{
		var data=collider.GetComponent<QuarterPipeTriggerData>();
		if(data==null)
		{
			data=collider.GetComponentInParent<QuarterPipeTriggerData>();
			if(data==null)
			{
				data=collider.GetComponentInChildren<QuarterPipeTriggerData>();
				if(data==null)
				{
					MoonBug.LogError("QPEntryTrigger couldn't find QuarterPipeTriggerData on \""+ collider.name,Application.isEditor);
				}
			}
		}
		return data;
	}

	/// <summary>
	/// Abandons the active run by dropping the iterator, so none of its end-of-run steps (ending
	/// the state, landing, restoring position, the end event) happen here. Only the state's
	/// animations are reset.
	/// </summary>
	public void ResetJump () {
		if(m_Co_StartQuarterPipe!=null) {
			OverWindow = false;

			if ( m_CurrentQuarterPipeState != null )
			{
				m_CurrentQuarterPipeState.ResetAnimations();
			}

			m_Co_StartQuarterPipe = null;
		}
	}

	/// <summary>
	/// Runs in three phases: wait until the player reaches the entry plane, loop once per frame
	/// until the state's reverse animation completes or a bail breaks out, then settle landing,
	/// boost, position and the end event.
	/// </summary>
	IEnumerator co_StartQuarterPipe ( Collider collider, bool debug ) {
		// Reset PerfectAir Effect Vars
		m_AirTimeNormalized = 0.0f;
		m_WasLanded = false;

		// The whole run happens only if the player is on the ground when the first step executes;
		// otherwise the iterator ends at once and no end event is raised.
		if(PlayerController.Instance.OnGround) {  // we shouldn't care if we're grounded...

			var triggerData=GetTriggerData(collider);
			m_CurrentQuarterPipeState = triggerData.State;
			if(m_CurrentQuarterPipeState==null)
			{
				// A trigger without its own state falls back to a fresh up-and-down state.
				m_CurrentQuarterPipeState = new qpsUpDown();
			}
			m_CurrentQuarterPipeState.BeginState(m_AnimationManager, m_JumpTransfer, m_JumpReverse);

			float lerpTime=0.0f;

			// Match player's position up to the entry plane
			// Calc the approximate time when the player will arrive on the entry plane using the player's current speed
			if(!debug)
			{
				// normal gameplay

				// move to the closest point on the entry plane
				Vector3 entryPlanePoint=FindClosestPointOnEntryPlane(collider,PlayerController.Instance.m_MiderelTransformRoot.position);

				// calculate how far we need to move to get there
				Vector3 movement=entryPlanePoint-PlayerController.Instance.m_MiderelTransformRoot.position;

				// calculate approx how long it should take to get there
				lerpTime=movement.z/(PlayerController.Instance.CurrentVelocity*(GameController.Instance.ForwardsMode?1.0f:-1.0f));
				// lerpTime is the travel time to the plane: distance along z divided by speed,
				// signed by the travel direction. For example, 2 units at speed 10 going forwards
				// gives 0.2 s. The loop counts it down frame by frame, so it ends at zero or
				// slightly below.
				while(lerpTime>0.0f)
				{
					lerpTime-=Time.deltaTime;
					yield return null;
				}
				
				// The overshoot past the plane becomes positive time already elapsed, which
				// PlayAnimations receives. For example, 0.2 s counted down by frames of 0.0167 s
				// leaves about -0.0004, giving 0.0004. A value that starts negative skips the wait
				// and is used the same way.
				lerpTime=Mathf.Abs(lerpTime);
				// The player is then snapped onto the plane, removing any drift from frame-sized
				// steps.
				PlayerController.Instance.SetPosition(entryPlanePoint);
			}
			else
			{
				// debug mode
				lerpTime = Time.deltaTime;
			}

			// Play first animation
			m_CurrentQuarterPipeState.PlayAnimations (lerpTime);

			// The hold state is sampled before StartRampMode, so the press carried into the ramp
			// decides the transfer; later changes to it are handled in the loop.
			bool holdJumpPressed=PlayerController.Instance.HoldJumpPressed;
			PlayerController.Instance.StartRampMode();

			GameController.Instance.SetCameraBehaviour("cameraQuarterPipeBehaviour", true);
			// The height extension is applied as an offset from this start position every frame,
			// so it never accumulates.
			Vector3 startPosition = PlayerController.Instance.m_MiderelAnimationTransform.position;
			// A transfer needs a trigger that allows it plus either a held jump or the debug
			// override, and the check below also requires the named card to be owned.
			bool doTransfer = m_CurrentQuarterPipeState.AllowTransfer && (holdJumpPressed || m_DebugForceTransfer);
			bool cameraExitDone = false;

			// Stays 0 until a qualifying release or a trigger extension height sets it; at 0 the
			// height offset is zero.
			float velocityMatchBonusScalar=0.0f;
			float chargedJumpValue=0.0f;
			
			// Check to make sure you have the duper-up card in your hand
			if(!CardManager.Instance.IsOwned(CardManager.Instance.GetCardByName("Duper-Up")))
			{
				// Don't let player stomp jump
				doTransfer = false;
			}

			bool triggeredAudio = false;

			if(m_RampSurface!=null)
			{
				// Update the surface, to juice the audio
				var trackObject=collider.gameObject.GetComponentInParent<TrackObjectCollision>();
				if(trackObject!=null)
				{
					PlayerController.Instance.ChangeAudioSurface(trackObject.trackObjectModel.GetSurfaceMaterial(m_RampSurface),true);
				}
				
			}

			while ( true ) {

			// Trigger data that allows transfer supplies its own air-trick window; other ramps use
			// the controller's window.
			if(triggerData.AllowTransfer)
			{
				WithinTrickWindow = m_CurrentQuarterPipeState.NormalizedTime>=triggerData.AirEnabledNormalizedWindow.x && m_CurrentQuarterPipeState.NormalizedTime<=triggerData.AirEnabledNormalizedWindow.y;
			}
			else
			{
				WithinTrickWindow = m_CurrentQuarterPipeState.NormalizedTime>=m_AirEnabledNormalizedWindow.x && m_CurrentQuarterPipeState.NormalizedTime<=m_AirEnabledNormalizedWindow.y;
			}
			
			// Global perfect air setup
			if ( holdJumpPressed ) {
				// The strongest charge seen while the button is held is kept, so a drop in charge
				// before release does not lower the bonus.
				chargedJumpValue = Mathf.Max ( chargedJumpValue, PlayerController.Instance.ChargedJumpValue );
			}
			// Only a change of hold state is acted on, once per change.
			if(PlayerController.Instance.HoldJumpPressed!=holdJumpPressed) {
				holdJumpPressed = PlayerController.Instance.HoldJumpPressed;
				if ( m_CurrentQuarterPipeState.NormalizedTime > 0.0f ) { // only while the main animation is playing
					
					// Check for bail
					if(m_CurrentQuarterPipeState.NormalizedTime < m_JumpTimeNormBail && !holdJumpPressed && !PlayerController.Instance.HoldJumpWasCancelled) { // Pressed within the bail window, trigger a bail
						// A release before the bail time, unless the hold was cancelled, flags a
						// delayed bail and leaves the loop at once, skipping the rest of this
						// frame's updates.
						MoonBugHelper.Log("Quarterpipe detected early unflip", null, false);
						m_DelayedBailIn = true;
						m_DelayedBailCollider = collider;
						break;
					} else {
						// A release up to the perfect time sends the jump straight up instead of
						// transferring.
						if(m_CurrentQuarterPipeState.NormalizedTime <= m_JumpTimeNormPerfect) { // if let go within the perfect window, send miderel up but don't rotate him
							doTransfer = false;
						}
						if(m_CurrentQuarterPipeState.NormalizedTime < m_NormalizedCutOff) {
							// The bonus grows linearly from the bail time to the perfect time, is
							// scaled by the charge and is clamped to 0..1. With bail 0.05, perfect
							// 0.4, a release at 0.225 and a charge of 1, the bonus is (0.175 /
							// 0.35) * 1 = 0.5. With full charge, a release from the perfect time
							// up to the cutoff reaches 1.
							velocityMatchBonusScalar = Mathf.Clamp01((m_CurrentQuarterPipeState.NormalizedTime - m_JumpTimeNormBail) / (m_JumpTimeNormPerfect - m_JumpTimeNormBail) * chargedJumpValue);
							MoonBug.Log("Velocity Match bonus: " + velocityMatchBonusScalar, Application.isEditor);
							MoonBugHelper.Log("Velocity Match bonus: " + velocityMatchBonusScalar, null, false);
						}
					}
				}
			}

			// Jump audio plays once, on the first frame past the trigger time.
			if(m_CurrentQuarterPipeState.NormalizedTime > m_AudioTriggerTime && !triggeredAudio)
			{
				triggeredAudio=true;
				PlayerController.Instance.AudioActionCallback(PlayerController.eAction.Jump);
			}

			// Weight of the jump animation over the AnimationManager animations at this point in
			// the run.
			float coreAnimBlend=m_JumpEntryExitBlend.Evaluate(m_CurrentQuarterPipeState.NormalizedTime);

			// Setup camera exit normalized-time
			// If we're doing the transfer, apply the extension height to the final jump extension part
			float localCameraExitNormalizedTime=m_JumpTimeNormCameraExit;
			var heightCurve=m_RampAnimJumpHeightCurve;
			var speedCurve=m_RampAnimJumpHeightCurve;
			var normalizedTime=m_CurrentQuarterPipeState.NormalizedTime;
			var extraHeight=0.0f;
			float steppedTransferAnimBlend;

			if(doTransfer) {
				
				steppedTransferAnimBlend=m_JumpTypeAnimBlend.Evaluate(m_CurrentQuarterPipeState.NormalizedTime);
				speedCurve=m_SteppedTranferSpeedCurve;
				// A trigger with its own extension height overrides the release bonus. The scalar
				// becomes 1 plus the trigger height over m_ExtensionHeight (a trigger height of 2
				// over 4 gives 1.5), the camera exit waits until the end, and the height curve
				// comes from the trigger.
				if(triggerData.ExtensionHeight!=0.0f)
				{
					localCameraExitNormalizedTime=1.0f;
					extraHeight=triggerData.ExtensionHeight-m_ExtensionHeight;
					extraHeight=0.0f;
					velocityMatchBonusScalar=1.0f+triggerData.ExtensionHeight/m_ExtensionHeight;
					heightCurve=triggerData.ForwardCurve;
					// The reverse curve is chosen when the low side of the ramp matches the travel
					// direction: low-left while going backwards, or low-right while going
					// forwards.
					if((triggerData.LowLeft && !GameController.Instance.ForwardsMode) || 
						(triggerData.LowRight && GameController.Instance.ForwardsMode))
					{
						heightCurve = triggerData.ReverseCurve;
					}
				}
			} else {
				// Without a transfer the camera exits at the normal time and the transfer
				// animation gets no weight.
				localCameraExitNormalizedTime = m_JumpTimeNormCameraExit;
				steppedTransferAnimBlend = 0.0f;
			}
			
			float baseHeightBonus=1.0f; // a local for readability
			// The perk multiplier is added to a base of 1 and multiplies the height offset:
			// m_ExtensionHeight times the bonus scalar times the height curve times this. For
			// example, 4 * 0.5 * 0.8 * 1.0 lifts the transform 1.6 units above its start. Air-time
			// tracking divides the rise by the same factor, so the perk does not change what
			// counts as a perfect-air height.
			baseHeightBonus+= PerkController.Instance.GetMultiplier(typeof(Perk_UpUpAndAway)); // apply perk bonus
			
			// Extend Jump Height
			PlayerController.Instance.m_MiderelAnimationTransform.position = startPosition + Vector3.up * m_ExtensionHeight * velocityMatchBonusScalar * heightCurve.Evaluate ( normalizedTime ) * baseHeightBonus;

			// track air time for PerfectAir effect
		 	TrackAirTime ( ( PlayerController.Instance.m_MiderelAnimationTransform.position.y - startPosition.y ) / baseHeightBonus );

			// Calculate base velocity match
			float baseVelocityMatch=1.0f/m_BaseVelocityMatch.Evaluate ( m_CurrentQuarterPipeState.NormalizedTime );

			// The base speed is the inverse of the curve at this time, scaled by the player's
			// fraction of max speed; a curve value of 0.5 at half speed gives 2 * 0.5 = 1.
			baseVelocityMatch*=PlayerController.Instance.CurrentVelocity/PlayerController.Instance.MaxVelocity;

			// Link the speed paramater directly to the height.
			// This keeps Miderel from accelerating as much while the quarter pipe is anim is playing at 1.0 speed, on the way up.
			var velocityMatch2=Mathf.Lerp(baseVelocityMatch,Mathf.Lerp(1.0f,m_RampAnimMinSpeed,velocityMatchBonusScalar),speedCurve.Evaluate(normalizedTime));

			// Adjust AnimationManager anim lerps
			m_CurrentQuarterPipeState.SetWeightsAndSpeeds(coreAnimBlend,steppedTransferAnimBlend,velocityMatch2);

			// Set camera exit
			if ( !cameraExitDone && m_CurrentQuarterPipeState.NormalizedTime >= localCameraExitNormalizedTime ) {
				// Runs once per run. Without a transfer the camera's forwards mode is flipped;
				// with a transfer it is kept.
				if(!doTransfer)
				{
					GameController.Instance.SetCameraForwardsMode(!GameController.Instance.ForwardsMode);
				}
				GameController.Instance.SetCameraBehaviour("cameraRump", true);
				cameraExitDone = true;
			}

			OverWindow=false;
			if(triggerData.AllowTransfer) {
				// Uses the same window source as WithinTrickWindow above, so the two flags agree
				// on the bounds.
				OverWindow = ( m_CurrentQuarterPipeState.NormalizedTime >= triggerData.AirEnabledNormalizedWindow.y );
			} else {
				OverWindow = ( m_CurrentQuarterPipeState.NormalizedTime >= m_AirEnabledNormalizedWindow.y );
			}

			if(OverWindow) {

				// Once past the window, air tricks are faded out on every remaining frame.
				TrickController.Instance.FadeOutAirTricks( );

				// An air trick that is not complete enough when the window closes is treated as a
				// bail, through the same delayed path as an early release.
				if(!TrickController.Instance.ActiveTrickCompleteEnough) {
					MoonBugHelper.Log("QuarterPipe window closed with an incomplete Air Trick, acting like a bail: " + TrickController.Instance.ActiveTrick.TrickData.TrickName, null, false);
					m_DelayedBailIn = true;
					m_DelayedBailCollider = collider;
					break;
				} else {
					// Air tricks are switched off, with the land sound, only on the first frame
					// past the window.
					if(TrickController.Instance.AirTricksEnabled)
					{
						PlayerController.Instance.AudioActionCallback(PlayerController.eAction.Land);
						TrickController.Instance.AirTricksEnabled = false;
					}
				}

				#region check for direction change input

				TrickController.TrickDef trickDef=null;
				// Left is checked before right, so if both were activated the left manual is used.
				if ( PlayerController.Instance.InputController.WasActivated ( InputController.State.ACTION_LEFT ) ) {
					trickDef = TrickController.Instance.GetTrickFromCollection ( TrickController.Instance.ManualTricks, TrickData.TrickType.Manual, InputController.State.ACTION_LEFT );
				} else if ( PlayerController.Instance.InputController.WasActivated ( InputController.State.ACTION_RIGHT ) ) {
					trickDef = TrickController.Instance.GetTrickFromCollection ( TrickController.Instance.ManualTricks, TrickData.TrickType.Manual, InputController.State.ACTION_RIGHT );
				}

				if(trickDef!=null)
				{
					// The reverse alternative is used when exactly one of ForwardsMode and
					// doTransfer is true.
					if((GameController.Instance.ForwardsMode && !doTransfer) || (!GameController.Instance.ForwardsMode && doTransfer))
					{
						trickDef=TrickController.Instance.GetReverseAlternativeIfNecessary(trickDef,true);
					}

					TrickController.Instance.ForceManualBuffer(trickDef);
				}
				#endregion
			}
			// Written every frame because a release can clear doTransfer in the middle of a run.
			m_CurrentQuarterPipeState.IsTransfering=doTransfer;

			// The run completes when the reverse part of the animation finishes; the state is
			// ended and dropped and the time scale is restored before leaving the loop.
			if(m_CurrentQuarterPipeState.ReverseNormalizedTime>=1.0f)
			{
				m_CurrentQuarterPipeState.EndState();
				PlayerController.Instance.EndRampMode();
				m_CurrentQuarterPipeState=null;
				Time.timeScale=1.0f;
				break;
			}

			yield return null;

			}

			{

				// Reached after both a normal end and a bail break; the trick landing is credited
				// only if the active trick is complete enough.
				if ( TrickController.Instance.ActiveTrickCompleteEnough ) {
					TrickController.Instance.OnPlayerLanded();
				} else {
					TrickController.Instance.AirTricksEnabled = false;
				}
				
				// A release that earned more than a quarter of the bonus gets a boost whose length
				// scales with it; a duration of 2 at a scalar of 0.5 gives 1.
				if(velocityMatchBonusScalar > 0.25f)
				{
					PlayerController.Instance.BoostSpeed(m_SpeedBoostDuration*velocityMatchBonusScalar,true);
				}
			}

			if ( m_DebugCollider != null ) {
				Destroy ( m_DebugCollider.gameObject );
			}

			// After a normal run the player root moves to where the animated rig ended up.
			if ( !m_DelayedBailIn ) {	// Restore trick window/world (only if not delayed-bail-ing)
				PlayerController.Instance.SetPosition( PlayerController.Instance.m_MiderelRigTransformRoot.position );
			}

			OverWindow = false;

			// The event is raised before Update clears the iterator field, so IsJumpInProgress is
			// still true inside the handlers.
			if ( OnEndQuarterPipeEvent != null )
			{
				OnEndQuarterPipeEvent ();
			}

		}
	}

	/*
	=--------------------------------------=
	Utility Functions
	=--------------------------------------=
	*/

	private void TrackAirTime ( float heightDelta ) {
		// Latches once the peak has been passed or a rise of 4 is reached; rises of zero or less
		// are ignored. Example: rises of 1.0, 2.5 and 2.4 record 1.0 and then 2.5, and 2.4 latches
		// because it is below the recorded peak.
		if ( m_WasLanded ) { return; }

		if ( heightDelta > 0.0f ) {
			
			if ( m_ShowPerfectAirDebugs ) {
				MoonBugHelper.Log( FancyDebug.ColoredFormat( string.Format ( "Player Airtime State *ascending*: {0}", heightDelta ), "green", 14, true ) );
			}
			
			// A rise of 4 or more latches and plays the perfect-air sound, once per run, since the
			// latch is reset only when a run starts.
			if ( heightDelta >= 4.0f ) { 
				
				if ( m_ShowPerfectAirDebugs ) {
					MoonBugHelper.Log( FancyDebug.ColoredFormat( "Player Airtime State *last frame of emission* (high)", "blue", 14, true ) );
				}
				
				// If heightDelta is still inscrease high up, reset the record because we know it will decrease at some point
				m_WasLanded = true;
				m_SfxPerfectAir.Play( );

			} else if ( m_AirTimeNormalized > heightDelta ) { 

				// If heightDelta decreases below the height registered from the last frame, then we're on the way down and can end the effect
				m_WasLanded = true;

			} else { // heightDelta must be increasing to make it here
				m_AirTimeNormalized = heightDelta;
			}

		}

	}

	/// <summary>
	/// Creates the effect on first use, parents it to the player root at zero local offset and unit
	/// scale, then caches its renderers. Later calls reuse both and only reactivate the object, and
	/// each missing piece is logged.
	/// </summary>
	private void TurnOnEffects () {
		const string errorMessageFormat = "Couldn't instantiate the {0}. No point in playing the Perfect Air System without this. Disabling";
		if ( !m_PerfectAirEffectPS ) {
			if ( !m_PerfectAirEffectPrefab ) {
				Debug.LogErrorFormat ( errorMessageFormat, "assigned prefab" );
			} else {
				m_PerfectAirEffectPS = Instantiate ( m_PerfectAirEffectPrefab ) as GameObject;

				m_PerfectAirEffectPS.transform.SetParent ( PlayerController.Instance.m_MiderelTransformRoot );
				m_PerfectAirEffectPS.transform.localPosition = Vector3.zero;
				m_PerfectAirEffectPS.transform.localScale = Vector3.one;
				// The rotation is set in world space, so the effect stays unrotated whatever the
				// parent's orientation.
				m_PerfectAirEffectPS.transform.rotation = Quaternion.identity;
			}
		}
		
		if ( !m_PerfectAirEffectPS ) {
			Debug.LogErrorFormat ( errorMessageFormat, "resultant GameObject" );
		} else if ( m_PerfectAirEffectEmitterRenderers == null || m_PerfectAirEffectEmitterRenderers.Length == 0 ) {
			m_PerfectAirEffectEmitterRenderers = m_PerfectAirEffectPS.GetComponentsInChildren< Renderer > ();
		}

		if ( m_PerfectAirEffectEmitterRenderers == null || m_PerfectAirEffectEmitterRenderers.Length == 0 ) {
			Debug.LogErrorFormat ( errorMessageFormat, "PerfectAir ParticleSystem components required" );
		}

		if ( m_PerfectAirEffectPS ) {
			m_PerfectAirEffectPS.SetActive ( true );
		}
	}

	private void SetPerfectAirColor ( Color col ) {
		if ( !m_PerfectAirEffectPS ) {
			MoonBugHelper.LogError( "Tried to set the PerfectAir Effect color but the effect GameObject doesn't exist", null, false );
			return;
		}
		if ( m_PerfectAirEffectEmitterRenderers == null || m_PerfectAirEffectEmitterRenderers.Length == 0 ) {
			MoonBugHelper.LogError( "Tried to set the PerfectAir Effect color but the renderer collection not setup", null, false );
			return;
		}

		for ( int i = 0; i < m_PerfectAirEffectEmitterRenderers.Length; i ++ ) {
			// Reading material gives each renderer its own material instance, so the colour change
			// leaves the shared asset untouched.
			m_PerfectAirEffectEmitterRenderers[ i ].material.color =  col;
		}
	}

	private void UpdateEffectPosition () {
		if ( !m_PerfectAirEffectPS ) {
			MoonBugHelper.LogError( "Tried to update the PerfectAir Effect position but the effect GameObject doesn't exist", null, false );
			return;
		}
		// Places the effect one unit below the rig root; it must be called each frame to keep
		// following the player.
		m_PerfectAirEffectPS.transform.position = PlayerController.Instance.m_MiderelRigTransformRoot.position - (Vector3.up * 1.0f);
	}

	private void TurnOffEffects () {
		if ( !m_PerfectAirEffectPS ) {
			MoonBugHelper.LogError( "Tried to update the PerfectAir Effect position but the effect GameObject doesn't exist", null, false );
			return;
		}
		
		// Deactivated, not destroyed, so TurnOnEffects can reuse the same object.
		m_PerfectAirEffectPS.SetActive ( false );
	}

	private void TriggerSuccessParticles () {
		if ( !m_PerfectAirSuccessParticles ) {
			MoonBugHelper.LogError( "Tried to trigger the Success Particles, but they are null", null, false );
			return;
		}

		// The burst is placed at the effect object, which TurnOnEffects must already have created;
		// the spawned object is not kept.
		GameObject temp = Instantiate ( m_PerfectAirSuccessParticles ) as GameObject;
		temp.transform.position = m_PerfectAirEffectPS.transform.position;
	}

	private void TriggerFailParticles () {
		if ( !m_PerfectAirFailParticles ) {
			MoonBugHelper.LogError( "Tried to trigger the Success Particles, but they are null", null, false );
			return;
		}

		// Placed the same way as the success burst, at the effect object's current position.
		GameObject temp = Instantiate ( m_PerfectAirFailParticles ) as GameObject;
		temp.transform.position = m_PerfectAirEffectPS.transform.position;
	}

}
