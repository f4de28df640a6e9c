/*
 * Moves a skateboarding character along an endless-runner track and resolves what happens to it.
 * Each Update rebuilds a perk speed multiplier, reads hold-to-charge jump input, eases forward
 * velocity toward a target and advances the lane position. It then integrates height with either a
 * gravity-and-drag arc or a data-driven jump handler, and sweeps casts under the two truck points
 * to snap onto floors, start or stop grinds and detect landings. LateUpdate sweeps a capsule
 * forward for obstacles, and trigger contacts are routed by layer into obstacle, track-trigger and
 * respawn handling. An eState machine decides which of these steps run, and SetState fires the
 * side effects of each entered state. Start must run before the first Update, and the skateboard
 * bones only become available once the character-created event reaches OnCharacterCreated.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrivaRo;
using BrivaRo.Attributes;
using BrivaRo.PickupManager;
using BrivaRo.DesignPatterns.ServiceLocators;
using GameStates;


/// <summary>
/// The visualiser is fetched in Start, and every floor, lane and obstacle cast in this class goes
/// through it, so the component has to be on the same object.
/// </summary>
[RequireComponent(typeof(PhysicsVisualisation.PhysicsCastVisualiser))]
public class PlayerController : FFEndlessRunnerBase<PlayerController, GameControlSettings>, ValidationUtility.IValidatable
{
    #region Defines

    /// <summary>
    /// Bits 10 and 11 are IgnoredFloorLayer and ObstacleLayer, so obstacle geometry also counts as
    /// something the board can stand on; the skateboard angle controller is given this same mask in
    /// Start.
    /// </summary>
    private const int FloorLayerMask = ( 1 << 10 ) | ( 1 << 11 );
    /// <summary>
    /// Covers only ObstacleLayer; the leftward wall check in CalculateLaneXOffset uses it to keep
    /// the character from sliding through buildings in the jump lane.
    /// </summary>
    private const int WallLayerMask = 1 << 11;
    /// <summary>
    /// Adds the trigger and respawn layers to the floor layers, so the forward capsule in
    /// UpdateObstacleCollisions also returns track triggers and respawn volumes for
    /// CollisionsSystem to handle.
    /// </summary>
    private const int ObstacleCastLayerMask = ( 1 << 10 ) | ( 1 << 11 ) | ( 1 << 14 ) | ( 1 << 17 );
    /// <summary>
    /// Floor colliders on this layer are still cast against, but they are left out of
    /// m_LastCollider when the floor hits are gathered.
    /// </summary>
    private const int IgnoredFloorLayer = 10;
    /// <summary>
    /// These layer numbers are compared against collider.gameObject.layer in OnTriggerEnterInternal
    /// and OnTriggerExitInternal, and they must stay in step with the bit masks above.
    /// </summary>
    private const int ObstacleLayer = 11;
    private const int TriggerLayer = 14;
    private const int RespawnLayer = 17;

    #endregion

    #region Variables
    // ********** Serialized **********

    [SerializeField]
    float m_GroundedRotationSpeed;

    /// <summary>
    /// Both rotation speeds are in degrees per second. They are used only in the RunSuccessful
    /// state: the grounded value applies on the ground and the in-air value otherwise.
    /// </summary>
    [SerializeField]
    float m_InAirRotationSpeed;

    [Header( "~ Transforms ~" )]
    public UnityEngine.Transform m_MiderelTransformRoot;       // The parent transform which is moved along the track.  Floor cast, right, and up vectors are also the root transform's equivalent
    /// <summary>
    /// Child of the root whose localPosition is m_LocalOffset, so its local y is the height above
    /// the lane; ApplyTransforms writes it each frame, and its starting local position is captured
    /// in Start.
    /// </summary>
    public UnityEngine.Transform m_MiderelTransform;
    /// <summary>
    /// Copied from m_MiderelTransform's world position and rotation in ApplyTransforms; the forward
    /// obstacle capsule is placed in this transform's local space.
    /// </summary>
    public UnityEngine.Transform m_MiderelCollisionTransform;
    /// <summary>
    /// Placed at the lane position lifted by the smoothed m_MiderelHeight, so it lags the real
    /// height; its world matrix is snapshotted into m_JumpStartMatrix when a jump begins.
    /// </summary>
    public UnityEngine.Transform m_FloorTransform;
    /// <summary>
    /// Its height above the controller at Start, doubled, becomes m_FloorCastHeight; for example, a
    /// midpoint 0.9 above gives a 1.8 cast span, which IsHitFromAbove uses.
    /// </summary>
    public UnityEngine.Transform m_MiderelMidPoint;

    [Header( "~ Character ~" )]
    public Transform m_MiderelAnimationTransform;                // The transform containing all the character animations
    public Transform m_MiderelRigTransformRoot;                    // The parent transform of all rigs   
    public AnimationManager m_MiderelAnimationManager;           // Manages the animations


    //--Track--

    [SerializeField,Header( "~ Track ~" )]
    private TrackLevelZoneDetector m_ZoneDetector;

    //--Board Glow--

    [SerializeField,Header( "~ Board Glow ~" )]
    private Material m_SkateboardMaterial;

    /// <summary>
    /// Lerped from black by m_SkateboardGlowCurve while grinding with the rail perk active; every
    /// other case writes black into the same material colour.
    /// </summary>
    [SerializeField]
    private Color m_SkateboardGlowColour;

    /// <summary>
    /// Evaluated against Time.realtimeSinceStartup, so the curve's own wrap mode decides whether
    /// the glow pulses or holds its last value.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_SkateboardGlowCurve;

    //--Skateboard Angle Controller--
    public SkateboardAngleController m_SkateboardAngleController;

    [Header( "~ Player Effects Systems ~" )]
    public PlayerEffectMgr m_PlayerEffectsMgr;

    [Header( "~ Particle Systems ~" )]
    public ParticleSystem m_SkateboardEffect;
    public ParticleSystem m_SpeedEmitter;                       // High Speed Particles
    public ParticleSystem m_PowerCrouch;                   // Power charge up Particles
    /// <summary>
    /// Used instead of m_PowerCrouch while the world-record perk is active; ResetJumpCharge stops
    /// whichever one matches the perk state at the moment it runs.
    /// </summary>
    public ParticleSystem m_PowerCrouchPerk;               // Power charge up Particles With Perk

    [Header( "~ Objects ~" )] 
    public UnityEngine.Animation m_RootAnimation;
    /// <summary>
    /// Shown only when grounded, not in JumpAnimation, not grinding, not on a fly-off ramp and with
    /// the ragdoll off, as checked at the end of UpdatePosition.
    /// </summary>
    public GameObject m_BobShadow;                             // Shadow that bobs while player is in animation
    public GameObject m_CutsceneMysteryBox;
    public GameObject m_SkateboardRoot;                          // Wheels 
    public GameObject m_Skateboard;                             // Board

    /// <summary>
    /// Maps seconds of jump hold to charge strength. Strength is the lerp factor between
    /// m_minJumpVelocity and the jump force, and a value of 1 or more counts as fully charged;
    /// StartRunning reads its last key time into m_JumpHoldMaxTime.
    /// </summary>
    [Header( "~ Curves ~" )]
    public AnimationCurve m_jumpStrength;                       // Strength curve for jump
    public AnimationCurve m_JumpStrengthAnimation;              // Strength curve while in air

    /// <summary>
    /// The two trucks are the floor-cast points. Half the distance between them is used as the
    /// half-board length when correcting casts and positions for the board's pitch.
    /// </summary>
    [SerializeField]
    private Truck m_Truck0;

    [SerializeField]
    private Truck m_Truck1;

    /// <summary>
    /// Length of the ray cast along the predicted fall direction while descending; any floor hit
    /// within it ends air tricks before the actual landing.
    /// </summary>
    [Header( "~ Jumping ~" )]
    [SerializeField]
    private float m_AboutToLandDistance;

    /// <summary>
    /// Evaluated with height above m_GroundHeight divided by m_xOffsetByHeightScale, then negated,
    /// to give the sideways shift applied while a jump-lane change is allowed.
    /// </summary>
    [Header( "~ Jump Lane Offset ~" )]
    public AnimationCurve m_xOffsetByHeight;

    /// <summary>
    /// Used as a string.Format pattern with the current surface's name as its only argument, giving
    /// the audio group name looked up in GetSurfaceClip; the grinding and landing patterns below
    /// work the same way.
    /// </summary>
    [Header( "~ Sounds Skateboard ~" )]
    [SerializeField]
    private string m_SkatingPattern;

    [SerializeField]
    private string m_GrindingPattern;

    [SerializeField]
    private string m_LandingPattern;

    /// <summary>
    /// Read-only in the inspector; ChangeAudioSurface replaces it whenever the floor under the
    /// board maps to a different surface material.
    /// </summary>
    [SerializeField, ReadOnly]
    PhysicMaterial m_CurrentSurface;

    /// <summary>
    /// While true, ChangeAudioSurface returns without touching the surface, so the loop audio keeps
    /// its current group.
    /// </summary>
    [SerializeField, ReadOnly]
    bool m_SurfaceMaterialLocked;

    /// <summary>
    /// The source returned by PlayClip is kept in m_JumpChargeAudio and is muted, not stopped, when
    /// the charge resets.
    /// </summary>
    [SerializeField]
    AudioPoolClip m_AudioSkateboardHoldJump;

    [SerializeField]
    AudioPoolClip m_AudioSkateboardWallRide;

    /// <summary>
    /// Played on a Jump action only while the Board prefix is active; see AudioActionCallback.
    /// </summary>
    [SerializeField]
    FFPooledAudio.FFSoundMarker m_WheelSpinAudio;

    [Header( "~ Sounds GameOver ~" )]
    public AudioPoolClip m_AudioGamOver_Obstacle;

    [Header( "~ Sounds Respawn ~" )]
    [SerializeField]
    private FFPooledAudio.FFSoundMarker m_RespawnSound;

    [SerializeField]
    private GameObject _ikTestCollisison;

    #endregion

    #region Private Variables

    // ********** Variable **********

    GameController m_GameController;                                       // Pointer to parent game controller
    RagdollController m_Ragdoll;                                // Pointer to ragdoll 
    /// <summary>
    /// Counted down in UpdateVelocity. While it is positive and the board is not on a steep slope,
    /// UpdatePosition sets the target speed to m_OverspeedVelocity; reaching zero restores the
    /// camera and the speed particles.
    /// </summary>
    float m_OverspeedTime;                             // Time left at overspeed
    /// <summary>
    /// Rebuilt from 1 in every unpaused Update by adding the perk multipliers, and applied by the
    /// TargetVelocity getter.
    /// </summary>
    float m_SpeedMultiplier;
    float m_JumpHoldTime;                           // How long the jump button has been held
    float m_JumpHoldMaxTime;                           // Time of the last key of the jump strength curve
    bool m_JumpHeld;                             // Is the jump button held?
    bool m_JumpCrouchStarted;                           // Has the jump crouch started?
    bool m_JumpChargeSoundStarted;                            // Has Miderel triggered his charged up jump sound yet?
    bool m_JumpChargedMax;                            // Has Miderel's jump been charged up to max?
    float m_GroundCentreHeight;                           // Ground's center height
    float m_FloorCastHeight;                                 // Floor cast's height
    PlayerController.eState m_MiderelState;                              // Current Miderel state
    /// <summary>
    /// Recomputed by each ObstacleHit call from the collider tag and the lane; only when it ends up
    /// true can the hit lead to the Damaged state.
    /// </summary>
    bool m_ObstacleHitPossible;                                 // Obstacle set to true if hit possible
    /// <summary>
    /// Filled by ColliderMeta.FindFirstColliderMetaData in ObstacleHit and checked first for a
    /// death name to report in metrics.
    /// </summary>
    private ColliderMeta m_HitColliderMeta;
    UnityEngine.Collider m_DamageCollider;                           // The collider hit
    bool m_TouchingFloor;                                     // Is miderel touching the floor
    bool m_Grinding;                                  // Grinding mode enabled
    bool m_WallGrindAvailable;                           // Is miderel able to wall ride?
    bool m_WallGrindActive;                                    // Is Miderel wall grinding?
    /// <summary>
    /// Counted so that several callers can each hold a lock; every AddJumpLock needs a matching
    /// ReleaseJumpLock before CanJump can return true again.
    /// </summary>
    private int m_JumpLockCount;                                           // Number of outstanding jump locks
    /// <summary>
    /// Used only when m_NewJumpEnabled is false. m_GravityScale is its resting value: anything at
    /// or below it counts as falling in the floor logic, and wall rides hold it one above so they
    /// do not.
    /// </summary>
    float m_JumpVelocity;                                   // Velocity of jump
    UnityEngine.Collider m_PendingObstacle;                               // Obstacle hit while descending, handled once the fall resolves
    /// <summary>
    /// Stores where the floor cast was at the start of the last ApplyTransforms, so
    /// UpdateObstacleCollisions can measure this frame's motion against the current cast position.
    /// </summary>
    UnityEngine.Vector3 m_FloorCastPosition;                      // Position for floor cast to take place from
    float m_WallGrindStartHeight;                        // Miderel's height stored when wall grinding starts
    /// <summary>
    /// Advanced by deltaTime in UpdateWallRide and divided by the ride duration to sample the
    /// ride-height curve; EndWallRide sets it back to 0.
    /// </summary>
    public float m_wallRideTime;                     // How long we have been wall riding for
    private bool m_TrickTesting;                                          // Are we trick testing?
    /// <summary>
    /// Offset of m_MiderelTransform from the lane root. Its y is the height above the lane, and the
    /// jump arc, the wall ride and floor snapping all modify it before ApplyTransforms writes it.
    /// </summary>
    private UnityEngine.Vector3 m_LocalOffset;                                   // Local offset
    private UnityEngine.Quaternion m_ChildRotation;                                 // Child rotation
    /// <summary>
    /// Recomputed in ApplyTransforms as the lane position raised by m_MiderelHeight;
    /// SetPositionAndRotation stores the cast floor height here instead.
    /// </summary>
    UnityEngine.Vector3 m_FloorPosition;                       // Floor position under Miderel
    private eAnimationPrefix m_AnimationPrefix;
    /// <summary>
    /// Smoothed height used for the floor transform. It trails m_LocalOffset.y according to the
    /// rules near the end of UpdatePosition.
    /// </summary>
    private float m_MiderelHeight;                        // Current Miderel's height
    private AudioSource m_JumpChargeAudio;                                                 // Player jump charge audio source
    private AudioSource m_GrindAudio;                   // Current Grind path audio
    /// <summary>
    /// Its m_Volume is the base loudness; Update multiplies it by Time.timeScale on each frame in
    /// which the loop should be audible.
    /// </summary>
    private AudioPoolClip m_GrindAudioClip;                                 // Clip used for grind path
    private FFActivePickup m_ActivePickup;
    private Quaternion m_FloorRotation;                                   // Floor transform rotation for gizmo drawing
    private UnityEngine.AnimationCurve m_AnimationCurve;                              // Animation curve 
    private float m_AnimationDuration;                                               // Duration of animation
    private BasicCallback m_OnAnimationComplete;      // Called when the track animation completes
    private float m_AnimationTime;                            // Play time of animation
    private float m_AnimationDistance;                               // Distance travelled during the animation
    private bool m_EndTriggerReached;                                    // Have we entered our end trigger?
    /// <summary>
    /// Set only through SetDescending, which also records the height at which the descent started.
    /// </summary>
    bool m_Descending;
    float m_DescendStartHeight;
    /// <summary>
    /// Accumulates travelled distance. Each time it passes 100, the distance power score is added
    /// and 100 is subtracted, so the remainder is kept.
    /// </summary>
    private float m_DistancePowerCounter;                                   // Used to see when distance power should trigger
    ParticleSystem m_TrailEmitter;                                  // Trail particle system emitter
    /// <summary>
    /// Adds CurrentVelocityDelta on each airborne Running frame, so despite AirTime's name it
    /// measures distance; NewGame resets it.
    /// </summary>
    float m_AirDistance;                             // Distance while in air
    /// <summary>
    /// Incremented by deltaTime on falling-or-grounded frames on a grind rail once the Grind prefix
    /// is already active; GrindTime truncates it.
    /// </summary>
    float m_GrindDistance;                         // Time while grinding
    bool m_GrindDistanceUpdated;
    private bool m_DevSpeedControl;
    private float m_ParticleFillScreenTime;                                            // Time left to display particle fill screen
    float m_JumpGraceTimer;                                    // Grace time after leaving the ground in which a jump is still allowed
    private Transform m_SkateboardRootTransform;
    private Transform m_SkateboardTransform;
    PhysicsVisualisation.PhysicsCastVisualiser m_CastVisualiser;              // Visualiser for raycasts
    ActionCallback m_ActionCallback;                         // Character state action call back
    public TriggerCallback m_OnTriggerEnterCallback;            // Call this back on we enter a trigger. (Used by cutscene)
    private UnityEngine.Vector3 m_MiderelInitialOffset;                                    // Initial offset of the miderel transform
    private UnityEngine.Collider m_JumpPieceCollider;                                  // The jump piece we hit
    float m_JumpPieceVelocity;                                        // Jump velocity when the jump piece was hit

    // ********** Private **********

    [SerializeField, Header( "~ Misc ~" )]
    private PlayerController.ReparentEntry[] m_ReparentOnCharacterCreated;

    /// <summary>
    /// Cleared on any frame in which jump is pressed and set again by CancelJump, so it reports
    /// whether the most recent hold ended by cancellation.
    /// </summary>
    private bool m_HoldJumpCancelled;                                  // Set true if hold jump cancelled
    #endregion

    #region Public Variables

    // ********** Public **********

    //--Wall Ride--
    public WallRideSettings CurrentWallRide;

    /// <summary>
    /// Found by bone name in OnCharacterCreated. SetWallJumping, EndWallRide and EndGame toggle it,
    /// so the character must have been created before any of them run.
    /// </summary>
    private GameObject m_WallGrindEffect;                                  // Wall grind trail object (on skateboard)
    private float m_JumpDescendLength;                                // Animation length

    /// <summary>
    /// The setter refuses null with a logged error and keeps the previous value.
    /// </summary>
    Collider m_DefaultTutorialCollider;                               // Default Tutorial Collider

    //--Controls--
    private bool m_BypassCollisions;                                   // Bypass collisions
    /// <summary>
    /// Height of the closest floor under the board, from the tall downward capsule in
    /// UpdatePosition, or 0 when nothing is hit; CalculateLaneXOffset measures height above it.
    /// </summary>
    private float m_GroundHeight;                                         // Y position of the ground

    private float m_DefaultMaxVelocity;                                   // Used to reset temporary boosts
    /// <summary>
    /// Highest ride-curve value seen so far. Once past half the ride duration, the descend
    /// animation starts when the height drops under half of this.
    /// </summary>
    private float m_WallRideMaxHeight;                 // Highest wall ride height reached

    /// <summary>
    /// Selects between the JumpHandlerInstance path and the m_JumpVelocity arc; almost every jump,
    /// landing and wall-ride branch checks it.
    /// </summary>
    [Header( "Jump handlers" )]
    [SerializeField]
    private bool m_NewJumpEnabled;

    /// <summary>
    /// Indexed by m_NewJumpHandlerIndex in GetJumpHandler; an index outside the array leaves no
    /// data selected.
    /// </summary>
    [SerializeField]
    private JumpHandlerData[] m_NewJumpDatas;

    /// <summary>
    /// Cached so that GetJumpHandler creates a new instance only when the selected data changes.
    /// </summary>
    private JumpHandlerInstance m_JumpHandler;

    /// <summary>
    /// Null when no respawn point is known. SetRespawnPoint replaces it, while
    /// SetRespawnFromTrigger edits it in place.
    /// </summary>
    private PlayerController.RespawnPoint m_RespawnPoint; // Used to store respawn positions

    private int m_RainbowStarTrick;

    /// <summary>
    /// Mirrors whether SpeedParticles last started or stopped the speed emitter.
    /// </summary>
    public bool m_SpeedParticlesEnabled;

    [SerializeField]
    private bool m_DebugLogAudio;

    // Bone Attachment Names
    [Header( " ~ Character Attachements ~" )]
    public string SkateboardWheelBone = jf.axu(375668692);
    /// <summary>
    /// These three bone names are looked up with Transform.Find under the newly created model in
    /// OnCharacterCreated. Each must exist there, because the result's gameObject is read straight
    /// away.
    /// </summary>
    public string SkateboardBone = jf.axu(375668621);
    public string WallGrindEffectBone = jf.axu(375668546);

    /// <summary>
    /// The floor cast's reach grows with the tangent of this angle; see the worked example in
    /// UpdatePosition.
    /// </summary>
    [SerializeField]
    [Header("~ Floor Collision ~")]
    [Range( 20, 90 )]
    private float m_FloorMaxSlopeAngle = 32.5f;

    /// <summary>
    /// Capsule length along z used by CalculateFloorHeightAtPoint. The radius below is also the
    /// sphere radius of every truck floor cast and the thickness of the ground capsule.
    /// </summary>
    [SerializeField]
    private float m_FloorCastCapsuleLength = 1.25f;

    [SerializeField]
    private float m_FloorCastCapsuleRadius = 0.05f;

    /// <summary>
    /// The floor cast is sized for a step of 1/15 s at this value; frames longer than that use
    /// their own deltaTime instead.
    /// </summary>
    [SerializeField]
    private int m_CollisionMinFPS = 15;

    /// <summary>
    /// Given in m_MiderelCollisionTransform local space. The bottom of the obstacle capsule is this
    /// point shifted by the board pitch, and the top is this point raised by m_ObstacleCastHeight.
    /// </summary>
    [Header( "~ Forward Obstacle Collision ~" )]
    [SerializeField]
    private Vector3 m_ObstacleCastPlayerOffset = new Vector3( 0, 0.5f, 0.15f );

    [SerializeField]
    private float m_ObstacleCastHeight = 0.5f;

    [SerializeField]
    private float m_ObstacleCastRadius = 0.28f;

    [Range(0f, 180f)]
    [SerializeField]
    [Tooltip("The maximum angle from Downwards that the player can be traveling for the manual ray to be cast. This should try to approximate the player's fall direction.")]
    private float m_AboutToLandMaxAngle = 45f;

    /// <summary>
    /// Hold time must exceed this before the crouch animation, charge particles and charge sound
    /// start. A shorter tap still jumps on release, at whatever strength the curve gives for that
    /// brief hold.
    /// </summary>
    [SerializeField]
    private float m_MinHoldForJumpTime = 0.15f;

    /// <summary>
    /// As a percentage of screen height
    /// </summary>
    [SerializeField]
    [Tooltip("As a percentage of screen height")]
    private float m_JumpMaxDragTolerance = 0.04f;

    /// <summary>
    /// Lower bound of the release-velocity lerp and the divisor for jump scale in SetJumping; for
    /// example, a velocity of 50 over a minimum of 40 gives scale 1.25.
    /// </summary>
    public float m_minJumpVelocity = 40;

    public float m_ThemeIntroJumpForce = 44;

    /// <summary>
    /// Converted by m_JumpCurveSampleTimestep; for example, 30 gives samples 1/30 s apart when
    /// SetJumping predicts a jump arc.
    /// </summary>
    [Range( 1f, 60f )]
    public float m_JumpCurveSampleFPS = 30f;

    /// <summary>
    /// While airborne and rising, m_MiderelHeight may lag the true height by at most this much
    /// before it is pushed up.
    /// </summary>
    public float m_CameraPushHeight = 3.2f;

    /// <summary>
    /// Copied to m_JumpGraceTimer when the board rolls off an edge without jumping, so CanJump and
    /// SetJumping accept a jump for this many seconds afterwards.
    /// </summary>
    public float m_JumpGraceTime = 0.15f;

    [Tooltip("Minimum meters difference between the jump lane and the center lane platform heights before it starts moving.")]
    public float m_xOffsetByHeightScale = 0.5f;

    [Tooltip("This ensures the player doesn't pass through buildings in the jump lane but goes around them")]
    public float m_LaneChangeWallCheckCastHeight = 2f;

    [Tooltip("Visualise this at runtime and looking at the 'LaneChange Wall Check' cast\nWall Check cast shouldn't ever intersect with the floor, so this should be at the knees so it doesn't intersect with slopes.")]
    public float m_LaneChangeWallCheckCastYOffset = 1f;
    

    [Tooltip("Visualise this at runtime and looking at the 'LaneChange Wall Check' cast\nThis should be a small value, so intersections with colliders at start of ray cast is minimised.")]
    public float m_LaneChangeWallCheckCastRadius = 0.1f;

    /// <summary>
    /// Any value of 0 or more replaces the current velocity on each Running frame, skipping
    /// acceleration and the overspeed countdown; a negative value turns it off.
    /// </summary>
    [Header("~ Speed ~")]
    public float m_DebugVelocityOverride = -1.0f;

    /// <summary>
    /// PlayHurtAnims multiplies the current velocity by this; for example, 10 becomes 6.5.
    /// </summary>
    [SerializeField]
    private float m_VelocityCollisionFactor = 0.65f;

    /// <summary>
    /// Target speed while m_OverspeedTime runs, and the speed set directly when BoostSpeed is
    /// called with doBoost.
    /// </summary>
    [SerializeField]
    private float m_OverspeedVelocity = 12.0f;

    /// <summary>
    /// Board angles above m_DownhillUphillMinAngle select the downhill target and angles below its
    /// negative select the uphill one; for example, with 10, a grounded board at 15 degrees targets
    /// 15 and one at -12 targets 5.
    /// </summary>
    [SerializeField]
    private float m_DownhillMaxVelocity = 15.0f;

    [SerializeField]
    private float m_UphillMaxVelocity = 5.0f;

    [SerializeField]
    private float m_DownhillUphillMinAngle = 10.0f;

    /// <summary>
    /// How long to display particles covering the screen for.
    /// </summary>
    public float m_HideParticleFillScreenTime = 0.15f;

    private string m_LastAnimationName = string.Empty;

    private Vector3 m_PreviousCollisionPosition = Vector3.zero;

    private string m_LastTriggerTag = string.Empty;

    /// <summary>
    /// Last camera behaviour chosen by this controller. ControlsDuck and the end of overspeed
    /// change it, and ResetCamera and StartRunningCameraChange reapply it without blending.
    /// </summary>
    private string m_CameraBehaviour = jf.axu(375765347);

    private Vector3 m_LaneScale = new Vector3( 1f, 0f, 1f );

    [SerializeField]
    private float m_GizmoJumpCurveTimeStep = 0.05f;

    /// <summary>
    /// Snapshot of the floor transform's matrix taken in SetJumping, alongside m_JumpScale below.
    /// </summary>
    private Matrix4x4 m_JumpStartMatrix = Matrix4x4.identity;

    private float m_JumpScale = 1f;

    /// <summary>
    /// While false, UpdateJumpHeld is skipped, so m_JumpHeld keeps its last value and the drag
    /// distance is 0; StartRunning sets it back to true.
    /// </summary>
    public bool tutAllowJump = true;

    /// <summary>
    /// Reused on every descending lane-change frame: cleared and refilled from two sphere casts
    /// rather than allocated anew.
    /// </summary>
    private List<RaycastHit> m_LaneChangeHits = new List<RaycastHit>( 64 );

    /// <summary>
    /// A value of -1 selects no data, in which case GetJumpHandler returns whatever instance is
    /// already cached, which may be null.
    /// </summary>
    [SerializeField]
    int m_NewJumpHandlerIndex = -1;

    #endregion

    #region Unity Overrides

    /// <summary>
    /// Wall-ride zones enable wall grinding only when this is true, either because StartRunning
    /// found an owned trick-testing card or because the global TrickController.ALL_ENABLED flag is
    /// set.
    /// </summary>
    bool IsTrickTesting()
    {
        return m_TrickTesting || TrickController.ALL_ENABLED;
    }

    void SetTrickTesting( bool testing )
    {
        m_TrickTesting = testing;
    }

    public InputController InputController
    {
        get { return m_InputController; }
    }

    public bool DebugLogCollisions { get; set; }

    /// <summary>
    /// The getter scales the stored target by the perk multiplier; for example, a stored 12 with
    /// multiplier 1.5 reads as 18. The setter stores the unscaled value, as do direct writes to
    /// m_TargetVelocity.
    /// </summary>
    public override float TargetVelocity
    {
        get { return base.TargetVelocity * m_SpeedMultiplier; }
        set { base.TargetVelocity = value; }
    }

    /// <summary>
    /// Wraps m_ActionCallback, which DoAction invokes; Start also adds AudioActionCallback to it.
    /// </summary>
    public event PlayerController.ActionCallback CharacterActionCallback
    {
        add { this.m_ActionCallback += value; }
        remove { this.m_ActionCallback -= value; }
    }

    /// <summary>
    /// Raised when a released ground jump reaches the full jump force before the perk multiplier is
    /// applied; it is not raised for wall rides.
    /// </summary>
    public event PlayerController.PerfectKickerRamp OnPerfectKickerRamp;

    /// <summary>
    /// The same delegate is also a public field, so it can be set directly; OnTrackTrigger invokes
    /// it for tags it does not handle itself.
    /// </summary>
    public event TriggerCallback OnTriggerEnterCallback
    {
        add
        {
            m_OnTriggerEnterCallback += value;
        }
        remove
        {
            m_OnTriggerEnterCallback -= value;
        }
    }

    public eAnimationPrefix AnimationPrefix
    {
        get { return m_AnimationPrefix; }
    }

    /// <summary>
    /// Switching the prefix changes the names AnimationName produces for every later animation
    /// call. It also resets the glow colour to black, restarts the loop audio for the new prefix
    /// and turns the trail emitter on only for Board.
    /// </summary>
    void SetAnimPrefix( eAnimationPrefix a_prefix )
    {
        m_SkateboardMaterial.SetColor( jf.axu(375756768), Color.black );
        m_AnimationPrefix = a_prefix;
        StopGrindAudio();
        bool skateboarding = false;
        // Without a wheel root, both the visibility switch and the loop-audio switch are skipped,
        // leaving the audio stopped.
        if ( m_SkateboardRoot != null )
        {
            switch ( AnimationPrefix )
            {
                case eAnimationPrefix.Board:
                    skateboarding = true;
                    m_SkateboardRoot.SetActive( true );
                break;

                case eAnimationPrefix.Grind:
                case eAnimationPrefix.Outfits:
                    m_SkateboardRoot.SetActive( true );
                break;

                case eAnimationPrefix.UI:
                    m_SkateboardRoot.SetActive( true );
                break;
            }


            // StartGrindAudio with a pattern does nothing while no surface is known, so the loop
            // can stay silent until UpdateAudioSurface finds a floor material.
            switch ( AnimationPrefix )
            {
                case eAnimationPrefix.Board:
                    StartGrindAudio( m_SkatingPattern );
                    break;

                case eAnimationPrefix.Grind:
                    StartGrindAudio( m_GrindingPattern );
                    break;

                default:
                    StopGrindAudio();
                    break;
            }
        }

        if ( TrailEmitter != null )
        {
            if ( skateboarding )
                TrailEmitter.Play();
            else
                TrailEmitter.Stop();
        }
    }

    public Vector3 FloorPosition
    {
        get { return m_FloorPosition; }
    }

    public int SuperMysteryBoxesCollected { get; set; }

    public int MysteryBoxesCollected { get; set; }

    public int GiftBoxesCollected { get; set; }

    public Collider DamageCollider
    {
        get { return m_DamageCollider; }
    }

    /// <summary>
    /// A newly assigned emitter is stopped at once; SetAnimPrefix starts it when the Board prefix
    /// is set.
    /// </summary>
    public ParticleSystem TrailEmitter
    {
        get { return m_TrailEmitter; }
        set
        {
            m_TrailEmitter = value;
            if ( m_TrailEmitter != null )
                m_TrailEmitter.Stop();
            else
                m_TrailEmitter = null;
        }
    }

    /// <summary>
    /// Truncated toward zero; for example, 12.9 units of air distance reads as 12.
    /// </summary>
    public int AirTime
    {
        get { return ( int ) m_AirDistance; }
    }

    public int GrindTime
    {
        get { return ( int ) m_GrindDistance; }
    }

    public int GrindComboSessionMax { get; set; }


    /// <summary>
    /// For example, 30 samples per second gives a step of 0.0333 s.
    /// </summary>
    public float m_JumpCurveSampleTimestep 
    { 
        get 
        { 
            return 1f / m_JumpCurveSampleFPS; 
        } 
    }

    public eState MiderelState
    {
        get { return m_MiderelState; }
    }

    public bool GrindState
    {
        get { return m_Grinding; }
    }

    /// <summary>
    /// Update, LateUpdate and UpdateControllerInput do nothing unless the component is enabled and
    /// the state is neither Stopped nor Damaged.
    /// </summary>
    public bool GameRunning
    {
        get
        {
            return enabled && m_MiderelState != eState.Stopped && m_MiderelState != eState.Damaged;
        }
    }

    public Transform SkateboardRootTransform
    {
        get { return m_SkateboardRootTransform; }
    }

    /// <summary>
    /// Also caches the transform, which the Board branch of Update reads to check that the board is
    /// upright.
    /// </summary>
    public GameObject SkateboardRoot
    {
        get { return m_SkateboardRoot; }
        set
        {
            m_SkateboardRoot = value;
            m_SkateboardRootTransform = m_SkateboardRoot.GetComponent<Transform>();
        }
    }

    public Transform SkateboardTransform
    {
        get { return m_SkateboardTransform; }
    }

    public GameObject Skateboard
    {
        get { return m_Skateboard; }
        set
        {
            m_Skateboard = value;
            m_SkateboardTransform = m_Skateboard.GetComponent<Transform>();
        }
    }
    
    public float JumpMinVelocty
    {
        get
        {
            return m_minJumpVelocity;
        }
    }

    /// <summary>
    /// In play mode this reads the active control settings; in the editor it falls back to the
    /// first settings entry and throws when there is none.
    /// </summary>
    public float JumpMaxVelocty
    {
        get
        {
            ControlSettings cs;

            if (Application.isPlaying)
            {
                cs = m_CurrentControlSettings;
            }
            else
            {
                if (m_ControlSettings == null || m_ControlSettings.Length < 1)
                {
                    throw new System.Exception(jf.axu(375668499));
                }

                cs = m_ControlSettings[0];
            }
            return cs.m_JumpForce;
        }
    }

    public float JumpVelocity
    {
        get { return m_JumpVelocity; }
    }

    /// <summary>
    /// Current charge strength from the hold-time curve, the same value UpdateJump uses as its lerp
    /// factor.
    /// </summary>
    public float ChargedJumpValue
    {
        get { return m_jumpStrength.Evaluate( m_JumpHoldTime ); }
    }

    public bool HoldJumpPressed
    {
        get
        {
            return m_JumpHeld;
        }
    }

    public bool HoldJumpWasCancelled
    {
        get
        {
            return m_HoldJumpCancelled;
        }
    }

    /// <summary>
    /// True only once the hold has passed m_MinHoldForJumpTime and the crouch animation has begun.
    /// </summary>
    public bool IsHoldJumpActive
    {
        get
        {
            return m_JumpHeld && m_JumpCrouchStarted;
        }
    }

    /// <summary>
    /// Positive once the character is below the height at which the current descent started; for
    /// example, a start of 3.0 and a current height of 1.8 give 1.2.
    /// </summary>
    public float DescendedHeight
    {
        get
        {
            return m_DescendStartHeight - m_LocalOffset.y;
        }
    }

    public bool Descending
    {
        get
        {
            return m_Descending;
        }
    }

    /// <summary>
    /// The start height is recorded only when a descent begins or when forced, so a descent that
    /// lasts many frames keeps its first start height.
    /// </summary>
    void SetDescending( bool descending, bool forceStateChange )
    {
        if ( forceStateChange || ( descending && descending != m_Descending ) )
        {
            m_DescendStartHeight = m_LocalOffset.y;
        }

        m_Descending = descending;
    }

    public bool IsJumpBlocked
    {
        get
        {
            return m_JumpLockCount > 0;
        }
    }

    /// <summary>
    /// Is miderel able to wall ride?
    /// </summary>
    public bool WallGrindAvailable
    {
        get
        {
            return m_WallGrindAvailable;
        }
    }

    /// <summary>
    /// Is Miderel wall grinding?
    /// </summary>
    public bool WallGrindActive
    {
        get
        {
            return m_WallGrindActive;
        }
    }

    public Collider DefaultTutorialCollier
    {
        get { return m_DefaultTutorialCollider; }
        set
        {
            if ( value == null )
                MoonBugHelper.LogError( jf.axu(375667921), m_GameObject );
            else
                m_DefaultTutorialCollider = value;
        }
    }

    /// <summary>
    /// False when Start found no RagdollController.
    /// </summary>
    public bool RagdollStatus
    {
        get { return m_Ragdoll && m_Ragdoll.RagdollActive; }
    }

    public TrackLevelZoneDetector ZoneDetector
    {
        get { return m_ZoneDetector; }
    }

    /// <summary>
    /// Invoked on each Running frame with the distance moved that frame.
    /// </summary>
    public Action<float> OnPlayerTravelled { get; set; }

    /// <summary>
    /// Order matters here: the initial offset and floor-cast height are captured before any
    /// SetPositionAndRotation can use them. The event subscriptions are how the model, pickups,
    /// pauses and audio reach this controller later.
    /// </summary>
    public override void Start()
    {
        base.Start();

        //--Skateboard Angle Controller--
        m_SkateboardAngleController.CollisionLayerMask = FloorLayerMask;

        m_MiderelInitialOffset = m_MiderelTransform.localPosition;

        //Calculate the height of the floor cast on creation
        //Sync the start point of the track floor cast with height of hugos midpoint
        m_FloorCastHeight = base.transform.InverseTransformPoint( m_MiderelMidPoint.transform.position ).y * 2;

        SingletonMonoBehaviour<CharacterManager>.Instance.CharacterCreated += OnCharacterCreated;

        m_GameController = SingletonMonoBehaviour<GameController>.Instance;
        BrivaRo.PickupManager.FFPickupManager pickupManager = SingletonMonoBehaviour<ServiceLocator>.Instance.GetService<BrivaRo.PickupManager.FFPickupManager>();
        pickupManager.PickupComplete += OnPickupCollected;

        m_DefaultMaxVelocity = MaxVelocity; // Get the current maxspeed as the default, this  allows upgrades to velocity and speed items to be put back in action

        SingletonMonoBehaviour<UI>.Instance.PauseCallback += OnPauseUnpause;
        

        m_CastVisualiser = GetComponent<PhysicsVisualisation.PhysicsCastVisualiser>();
        m_CastVisualiser.enabled = false;

        m_Ragdoll = GetComponent<RagdollController>();

        m_ActionCallback += AudioActionCallback;
    }

    /// <summary>
    /// Pausing and unpausing both release held controls and cancel any jump charge, so a charge
    /// does not carry across a pause.
    /// </summary>
    void OnPauseUnpause( bool paused )
    {
        ClearControlStates();
    }

    /// <summary>
    /// Passes collected as false, so the Sparks and TimeExtend branches of CollectPickup do nothing
    /// on this path and only the letter handler runs.
    /// </summary>
    private void OnPickupCollected( BrivaRo.PickupManager.FFActivePickup activePickup )
    {
        CollectPickup( PickupManager.Instance.TypeToPickup( activePickup.GetPickupType() ), false );
    }

    /// <summary>
    /// SetJumping sets it when the character is already in the jump lane or a grind rail lies there
    /// along the predicted arc. It is cleared when a higher landing is found, on a descending
    /// obstacle bounce, or by CancelLaneChange, and while it is true the floor cast moves to x =
    /// -1.
    /// </summary>
    public bool CanChangeLanesDuringJump { get; private set; }

    /// <summary>
    /// Runs for each created character model: binds the wheel, board and wall-grind effect bones,
    /// reparents the configured transforms under the character root, then caches an animation
    /// length.
    /// </summary>
    void OnCharacterCreated( string charName, Transform targetModel )
    {
        SkateboardRoot = targetModel.Find( SkateboardWheelBone ).gameObject;
        Skateboard = targetModel.Find( SkateboardBone ).gameObject;
        m_WallGrindEffect = targetModel.Find( WallGrindEffectBone ).gameObject;

        // Each entry looks for its named child under the character root; a child that is not found
        // only logs an error and leaves that transform where it was.
        for ( int i = 0; i < m_ReparentOnCharacterCreated.Length; i++ )
        {
            bool success = m_ReparentOnCharacterCreated[i].AttemptReparent( this.m_MiderelTransformRoot );
            if ( !success )
            {
                MoonBugHelper.LogError( jf.axu(375667864) + m_ReparentOnCharacterCreated[i].newTarget, m_ReparentOnCharacterCreated[i].transform );
            }
        }

        m_MiderelAnimationManager.FindAnimation( jf.axu(375667825) );
        m_JumpDescendLength = m_MiderelAnimationManager.GetAnimationState( jf.axu(375667800) ).length;
    }
    
    public void ResetCamera()
    {
        SetCameraBehaviour( m_CameraBehaviour, false );
    }

    public override void ResetDistance()
    {
        base.ResetDistance();
        m_DistancePowerCounter = 0f;
    }

    /// <summary>
    /// Resets run counters, velocity, distance and controls; the control state is set to Jump after
    /// ClearControlStates so that the clear does not wipe it.
    /// </summary>
    public void NewGame()
    {
        m_AirDistance = 0;
        MysteryBoxesCollected = 0;
        SuperMysteryBoxesCollected = 0;
        GiftBoxesCollected = 0;

        ResetVelocity();
        ResetDistance();
        ClearControlStates();
        m_ControlState = eControlState.Jump;
        m_JumpPieceCollider = null;         // Clear the collider we hit
        m_JumpPieceVelocity = 0f;

    }

    /// <summary>
    /// ForwardsMode true gives the upright orientation, and false gives a 180 degree turn about y.
    /// </summary>
    public void SetPosition( Vector3 position )
    {
        SetPositionAndOrientation( position, SingletonMonoBehaviour<GameController>.Instance.ForwardsMode );
    }

    /// <summary>
    /// UpdatePosition runs straight afterwards, so the new transforms and floor state take effect
    /// in the same frame.
    /// </summary>
    public void SetPositionAndOrientation( Vector3 position, bool upright )
    {
        SetPositionAndRotation( position, upright );
        UpdatePosition();
    }

    public void SetPositionAndRotation( Vector3 position, bool upright )
    {
        SetPositionAndRotation( position,
            upright ? Quaternion.identity : Quaternion.Euler( 0f, 180f, 0f ) );
    }

    /// <summary>
    /// The main teleport. It keeps the root at y = 0 with the height in m_LocalOffset, resets the
    /// pose, jump and board-angle state, decides grounded or airborne, and snaps all lane positions
    /// so nothing interpolates from the old spot.
    /// </summary>
    public void SetPositionAndRotation( Vector3 position, Quaternion rotation )
    {
        // Positions left of the centre lane by more than 0.01 are moved to x = 0, with a warning.
        if ( position.x < -0.01f )
        {
            MoonBugHelper.LogWarning( jf.axu(375742730) );
            position.x = 0.0f;
        }

        // Calculate the floor height at this point
        float floorheight = CalculateFloorHeightAtPoint( position, 100f );
        // The floor height comes from a capsule dropped from just above the point over up to 100
        // units; the requested y is kept as the character's height.
        float newHeight = position.y;

        // The root stays at y = 0 and the height moves into the local offset, so the jump arc and
        // floor snapping work in the root's local space.
        Vector3 translatedPosition = new Vector3( position.x, 0, position.z );

        // Move the root transform
        m_MiderelTransformRoot.position = translatedPosition;
        m_MiderelTransformRoot.rotation = rotation;

        m_ChildRotation = Quaternion.identity;

        m_MiderelCollisionTransform.position = translatedPosition;
        m_MiderelCollisionTransform.rotation = rotation;

        m_FloorTransform.position = translatedPosition;
        m_FloorTransform.rotation = rotation;
        m_FloorTransform.gameObject.SetActive( true );

        // Move & rotate hugopivot relitive to the root
        m_LocalOffset = m_MiderelInitialOffset + Vector3.up * newHeight;

        m_MiderelAnimationTransform.localRotation = Quaternion.identity;
        m_MiderelAnimationTransform.localPosition = Vector3.zero;
        m_MiderelRigTransformRoot.localPosition = Vector3.zero;
        m_MiderelRigTransformRoot.localRotation = Quaternion.identity;
        // The local offset is the Start-time offset plus the requested height; for example, (0,
        // 0.1, 0) with height 3 gives (0, 3.1, 0).
        m_MiderelTransform.localPosition = m_LocalOffset;
        m_MiderelTransform.localRotation = Quaternion.identity;

        m_MiderelHeight = newHeight;

        m_FloorPosition = new Vector3( translatedPosition.x, floorheight, translatedPosition.z );

        m_FloorCastPosition = GetFloorCastPosition();

        m_PreviousCollisionPosition = m_MiderelTransform.position;

        // Puts the old arc back at its resting value so the character is treated as falling, and
        // resets the new handler when that path is in use.
        m_JumpVelocity = m_GravityScale;
        if ( m_NewJumpEnabled )
        {
            GetJumpHandler().Reset();
        }

        m_ChildRotation = Quaternion.identity;
        // The angle controller is moved first, then reset and updated, so its board angle matches
        // the new spot before any floor cast reads it.
        m_SkateboardAngleController.Transform.position = m_MiderelTransform.position;
        m_SkateboardAngleController.Reset();
        m_SkateboardAngleController.Update();

        // Grounded when the height is at or below 0 or within 0.05 of the floor; for example, with
        // a floor at 2.0, a height of 2.04 is grounded, while 2.1 starts a forced descent measured
        // from 2.1.
        if ( newHeight <= 0 || newHeight <= m_FloorPosition.y + 0.05f ) // Contraints
        {
            m_OnGround = true;
            SetDescending( false, true );
        }
        else
        {
            m_OnGround = false;
            SetDescending( true, true );
        }

        m_BobShadow.SetActive( m_OnGround && !m_Ragdoll.RagdollActive );

        // Both collider sets are emptied so that contacts from the old position do not carry over.
        m_NewCollider.Clear();
        m_LastCollider.Clear();

        m_InterpolatedLanePosition = m_NextLanePosition = m_CurrentLanePosition = m_MiderelTransformRoot.position;
        m_InterpolatedLaneOrientation = m_MiderelTransformRoot.rotation;
    }

    public void SetVelocity( float velocity )
    {
        m_TargetVelocity = m_CurrentVelocity = velocity;
    }

    /// <summary>
    /// Drops a capsule that lies along z, m_FloorCastCapsuleLength long and lifted two radii above
    /// the point. It returns the y of the closest hit that did not start inside a collider, or 0
    /// when nothing is hit; for example, length 1.25 and radius 0.05 span z ±0.625 at y + 0.1.
    /// </summary>
    float CalculateFloorHeightAtPoint( Vector3 point, float distanceToCast )
    {
        //Create our offset at the transforms starting point
        Vector3 offsetX = new Vector3( 0, 0, m_FloorCastCapsuleLength );

        float offsetY = 2.0f * m_FloorCastCapsuleRadius;

        //Do the cast
        RaycastHit[] hits = m_CastVisualiser.CapsuleCastAll(
            jf.axu(375667751),
            point + Vector3.up * offsetY - offsetX / 2,
            point + Vector3.up * offsetY + offsetX / 2,
            m_FloorCastCapsuleRadius,
            Vector3.down,
            distanceToCast,
            FloorLayerMask );

        RaycastHit closestHit;
        if ( GetClosestHit( hits, out closestHit, false ) )
            return closestHit.point.y;

        return 0;
    }

    /// <summary>
    /// Any call throws.
    /// </summary>
    [Obsolete( "Kept in for basebrook compatibility: TShirtEditorController from BaseBrook module needs removing from basebrook." )]
    public void SetInitialPositionAndRotation( Vector3 position, Quaternion rotation )
    {
        throw new Exception( jf.axu(375667727) );
    }

    /// <summary>
    /// Mutes the loop source rather than stopping it, so the reference is kept while disabled.
    /// </summary>
    void OnDisable()
    {
        if ( m_GrindAudio != null )
            m_GrindAudio.volume = 0;
    }

    /// <summary>
    /// Order within a frame: perk multiplier, input, velocity and lane travel, then height and
    /// floor resolution; LateUpdate's obstacle cast comes after. While time is paused only
    /// UpdatePosition runs, so the transforms stay applied.
    /// </summary>
    void Update()
    {
        if ( GameRunning )
        {
            if ( Time.timeScale <= 0f )
            {
                UpdatePosition();
            }
            else
            {
                // For example, perks returning 0.2 and 0.3 give a multiplier of 1.5 for this
                // frame.
                m_SpeedMultiplier = 1.0f;

                m_SpeedMultiplier += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier( typeof ( Perk_TwoWheels ) );
                m_SpeedMultiplier += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier( typeof ( Perk_SpeedOfLight ) );

                UpdateControllerInput();

                UpdateVelocity();

                UpdatePosition();

                // Once the grace period after leaving an edge runs out, any charge still held is
                // discarded, because it can no longer become a jump.
                if ( m_JumpGraceTimer > 0f )
                {
                    m_JumpGraceTimer -= Time.deltaTime;
                    if ( m_JumpGraceTimer < 0f )
                    {
                        m_JumpGraceTimer = 0f;
                        if ( m_JumpHoldTime > 0f )
                        {
                            ResetJumpCharge( false );
                        }
                    }
                }

                if ( m_ParticleFillScreenTime > 0 )
                {
                    m_ParticleFillScreenTime -= Time.deltaTime;

                    if ( m_ParticleFillScreenTime < 0 )
                    {
                        m_ParticleFillScreenTime = 0;
                    }
                }
            }

            // Board Sound
            if ( m_GrindAudio != null )
            {
                // Only the loop volume changes here; which clip plays is decided by SetAnimPrefix
                // and the surface.
                switch ( AnimationPrefix )
                {
                    case eAnimationPrefix.Board:
                        // Check the board is upright
                        var rot = m_SkateboardRootTransform.rotation.eulerAngles;
                        // eulerAngles reports 0 to 360, so upright means a z roll below 10 or
                        // above 350 degrees.
                        bool BoardUpside =
                            ( rot.z < 10.0f || rot.z > 350.0f );

                        // The board loop is audible on the ground with the board upright, or
                        // during a wall-grind trick. It is scaled by timeScale, so slow motion
                        // makes it quieter.
                        if ( m_OnGround && BoardUpside ||
                             ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
                               SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.WallGrind ) )
                        {
                            m_GrindAudio.volume = m_GrindAudioClip.m_Volume * Time.timeScale;
                        }
                        else
                        {
                            m_GrindAudio.volume = 0;
                        }
                        break;

                    // The glow pulses only while grinding with the rail perk. The grind loop is
                    // audible only while grounded with the trick controller's grind effects
                    // active.
                    case eAnimationPrefix.Grind:
                        //Check if we need to update the color, we have the perk and are grinding
                        if ( SingletonMonoBehaviour<PerkController>.Instance.IsPerkActive( typeof( Perk_RailMaster ) ) && m_Grinding )
                        {
                            float lerp = m_SkateboardGlowCurve.Evaluate( Time.realtimeSinceStartup );

                            m_SkateboardMaterial.SetColor( jf.axu(375756768), Color.Lerp( Color.black, m_SkateboardGlowColour, lerp ) );
                        }
                        else
                        {
                            m_SkateboardMaterial.SetColor( jf.axu(375756768), Color.black );
                        }

                        if ( m_OnGround && SingletonMonoBehaviour<TrickController>.Instance.GrindEffectsActive )
                            m_GrindAudio.volume = m_GrindAudioClip.m_Volume * Time.timeScale;
                        else
                            m_GrindAudio.volume = 0;
                        break;
                }
            }
            // Progress across the jump piece is the distance past the collider's min z over its
            // full z length, mirrored when running backwards; for example, min 100, length 10 and
            // z 104 give 0.4, or 0.6 backwards. The piece is forgotten once the magnitude reaches
            // 1.
            if ( !m_NewJumpEnabled && m_JumpPieceCollider != null )
            {
                float angle = ( m_MiderelRigTransformRoot.position.z - m_JumpPieceCollider.bounds.min.z ) / ( m_JumpPieceCollider.bounds.extents.z * 2.0f );
                if ( !SingletonMonoBehaviour<GameController>.Instance.ForwardsMode )
                    angle = 1.0f - angle;

                if ( Mathf.Abs( angle ) >= 1.0f )
                {
                    MoonBugHelper.Log( jf.axu(375668214), m_GameObject );
                    m_JumpPieceCollider = null;             // Clear the piece we hit
                }
                else if ( m_NewJumpEnabled )
                {
                    m_JumpVelocity = Mathf.Lerp( m_JumpPieceVelocity, m_JumpPieceCollider.bounds.min.y, angle );
                }
            }

            // IK is updated after the position, so it reads this frame's pose.
            SingletonMonoBehaviour<PlayerIKManager>.Instance.UpdateIK();
        }
    }

    /// <summary>
    /// Runs after Update has moved every transform, so the forward cast covers the motion made this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if ( Time.timeScale > 0f && GameRunning )
            UpdateObstacleCollisions();
    }

    public override void ClearControlStates()
    {
        base.ClearControlStates();
        CancelJump();
    }

    /// <summary>
    /// Forces the charge effects down, drops from the crouch back to the cycle animation and flags
    /// the hold as cancelled.
    /// </summary>
    public void CancelJump()
    {
        ResetJumpCharge( true );
        EndJumpCrouch();
        m_HoldJumpCancelled = true;
    }

    #endregion

    #region Control

    /// <summary>
    /// Tracks the held state from the first touch on mobile or the left mouse button elsewhere; a
    /// release is checked only while held, and a press only while not held. It also returns how far
    /// the pointer is from the swipe start, and forces a release while the pointer is over UI.
    /// </summary>
    public static void UpdateJumpHeld( ref bool isHeld, out float distance )
    {
        if ( Application.isMobilePlatform )
        {
            // If the jump button is held and a touch has ended, then stop the jump going
            if ( isHeld )
            {
                // No touches, an ended touch or a cancelled touch each end the hold.
                if ( Input.touchCount == 0 || Input.GetTouch( 0 ).phase == TouchPhase.Ended || Input.GetTouch( 0 ).phase == TouchPhase.Canceled )
                {
                    isHeld = false;
                }
            }
            else if ( Input.touchCount > 0 )
            {
                if ( Input.GetTouch( 0 ).phase == TouchPhase.Began )
                {
                    isHeld = true;
                }
            }

            if ( Input.touchCount > 0 )
            {
                distance = Vector2.Distance( Input.GetTouch( 0 ).position, SingletonMonoBehaviour<SwipeInterpreter>.Instance.TouchStartPosition );
            }
            else
            {
                distance = 0.0f;
            }
        }
        else
        {
            if ( isHeld )
            {
                if ( !Input.GetMouseButton( 0 ) || Input.GetMouseButtonUp( 0 ) )
                {
                    isHeld = false;
                }
            }
            else if ( Input.GetMouseButtonDown( 0 ) )
            {
                isHeld = true;
            }

            // On desktop the distance is measured every frame, held or not.
            distance = Vector2.Distance( ( Vector2 ) Input.mousePosition, SingletonMonoBehaviour<SwipeInterpreter>.Instance.TouchStartPosition );
        }

        if ( isHeld && SingletonMonoBehaviour<UI>.Instance.MouseOverUI )
        {
            isHeld = false;
        }
    }

    /// <summary>
    /// Skipped in RunSuccessful. The jump is resolved before the base input so that a charged jump
    /// sees this frame's hold state, and tricks process input last.
    /// </summary>
    protected override void UpdateControllerInput()
    {
        if ( ( GameRunning ) && m_MiderelState != eState.RunSuccessful )
        {
            // Key releases only set the base class's buffered tap; they do not drive the
            // hold-to-jump charge.
            if ( Input.GetKeyUp( KeyCode.Space ) || Input.GetKeyUp( KeyCode.JoystickButton0 ) )
            {
                m_BufferedTap = true;
            }

            float dragDist = 0.0f;

            if ( tutAllowJump )
                UpdateJumpHeld(ref m_JumpHeld, out dragDist );

            UpdateJump( m_JumpHeld, dragDist );

            base.UpdateControllerInput();

            if ( SingletonMonoBehaviour<TrickController>.Instance != null )
            {
                SingletonMonoBehaviour<TrickController>.Instance.ProcessControlInput( m_InputController );
            }
        }
    }

    #endregion

    #region Movement

    /// <summary>
    /// While jump is held and allowed, the charge builds. On release the charge becomes a wall ride
    /// or a jump, and during a wall ride a new hold-and-release ends the ride with a jump.
    /// </summary>
    void UpdateJump( bool jumpPressed, float dragDist )
    {
        if ( jumpPressed )
        {
            m_HoldJumpCancelled = false;
        }

        // Hold time accumulates from the first allowed frame, but the crouch, particles and charge
        // sound wait until it passes m_MinHoldForJumpTime, for example 0.15 s.
        if ( jumpPressed && CanJump() )
        {
            // If we have exceeded the minimum charge up time for jump
            if ( m_JumpHoldTime > m_MinHoldForJumpTime )
            {
                if ( !m_JumpCrouchStarted )//If we haven't started the jump crouch
                {
                    PlayAnimation( PlayerAnimations.EndlessCrouch );
                    m_JumpCrouchStarted = true;
                }

                if ( !m_JumpChargeSoundStarted )
                {
                    if ( SingletonMonoBehaviour<PerkController>.Instance.IsPerkActive( typeof ( Perk_WorldRecord ) ) )
                        m_PowerCrouchPerk.Play();
                    else
                        m_PowerCrouch.Play();

                    m_JumpChargeSoundStarted = true;
                    // The returned source is kept so that ResetJumpCharge can mute it.
                    m_JumpChargeAudio = m_AudioSkateboardHoldJump.PlayClip();
                    if ( m_JumpChargeAudio != null )
                    {
                        m_JumpChargeAudio.volume = 1.0f;
                    }
                }
            }

            // The tolerance is a fraction of screen height; for example, 1080 pixels at 0.04
            // allows 43.2. Dragging further treats the touch as a swipe and drops the charge and
            // the crouch.
            float distance = dragDist;

            // If we start dragging too far then cancel the jump charge
            if ( distance < Screen.height * m_JumpMaxDragTolerance )
            {
                // Strength is sampled before this frame's deltaTime is added, so the particle rate
                // and the max-charge check trail the hold time by one frame.
                float jumpStrength = m_jumpStrength.Evaluate( m_JumpHoldTime );

                m_JumpHoldTime += Time.deltaTime;

                if ( SingletonMonoBehaviour<PerkController>.Instance.IsPerkActive( typeof( Perk_WorldRecord ) ) )
                {
                    AttachToRig( m_PowerCrouchPerk.transform.parent );
                }
                else
                {
                    AttachToRig( m_PowerCrouch.transform.parent );
                    // Emission rises with strength from 25 to 100, for example 62.5 at half
                    // strength; the perk emitter keeps its own rate.
                    m_PowerCrouch.emissionRate = Mathf.Lerp( 25f, 100f, jumpStrength );
                }

                // The max-charge effect fires once per charge; ResetJumpCharge clears the flag.
                if ( jumpStrength >= 1.0f && !m_JumpChargedMax )
                {
                    m_JumpChargedMax = true;
                    m_PlayerEffectsMgr.BeginJumpChargeMax();
                }
            }
            else
            {
                ResetJumpCharge( false );
                EndJumpCrouch();
            }
        }
        else if ( m_JumpHoldTime > 0.0f )
        {
            if ( m_MiderelState == eState.JumpAnimation )// Then we are transitioning out of a jump animation. Refrain from jumping as this will disrupt the sequence
            {
                ResetJumpCharge( false );
                EndJumpCrouch();
            }
            // The player has let go of the jump button, so jump up.
            else if ( CanJump() )
            {
                // Release speed lerps from the minimum to the settings' jump force by charge
                // strength; for example, 40 and 60 at strength 0.5 give 50.
                float targetVelocity = Mathf.Lerp( m_minJumpVelocity, m_CurrentControlSettings.m_JumpForce, m_jumpStrength.Evaluate( m_JumpHoldTime ) );

                // On a fly-off ramp the trick controller replaces this velocity and also sets both
                // the current and the target forward speed.
                if ( SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp )
                {
                    bool maxFlyoffPower = ( m_jumpStrength.Evaluate( m_JumpHoldTime ) >= 1 );

                    targetVelocity = SingletonMonoBehaviour<TrickController>.Instance.TriggerFlyoffJump( targetVelocity, maxFlyoffPower );
                    m_TargetVelocity = m_CurrentVelocity = SingletonMonoBehaviour<TrickController>.Instance.GetFlyoffZVelocity();
                }

                // An available wall ride takes priority over a normal jump: the same release
                // starts the ride instead.
                if ( m_WallGrindAvailable ) // Can we wallride
                {
                    SingletonMonoBehaviour<TrickController>.Instance.StartWallGrinding();
                    m_WallGrindActive = true;
                    SetWallJumping( targetVelocity ); // Wall Ride
                    SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375668107), true ); // Enable wall ride camera
                }
                else
                {
                    // For example, a perk returning 0.1 turns a jump of 50 into 55.
                    float jumpPowerMultiplier = 1.0f;
                    jumpPowerMultiplier += SingletonMonoBehaviour<PerkController>.Instance.GetMultiplier( typeof ( Perk_WorldRecord ) );

                    SetJumping( targetVelocity * jumpPowerMultiplier, true, false, true ); // Jump
                    // The perfect-kicker check compares the speed before the perk multiplier, so
                    // the perk does not affect whether it fires.
                    if ( targetVelocity >= m_CurrentControlSettings.m_JumpForce && OnPerfectKickerRamp != null )
                    {
                        OnPerfectKickerRamp();
                    }
                }

                // The charge is cleared after either branch, including m_JumpHeld, so holding on
                // after a jump needs a new press.
                ResetJumpCharge( false );
            }
        }

        // During a ride, a new press adds hold time, because the reset above cleared the old hold.
        // On release the ride ends and a forced jump uses that hold's strength; the force lets the
        // jump run while airborne.
        if ( WallGrindActive )
        {
            if ( jumpPressed ) // Wall ride while jump is being pressed
            {
                m_JumpHoldTime += Time.deltaTime;
            }
            else if ( m_JumpHoldTime > 0.0f )// When jump is released, wall ride will be cancelled
            {
                // Determine the velocity.
                float targetVelocity = Mathf.Lerp( m_minJumpVelocity, m_CurrentControlSettings.m_JumpForce, m_jumpStrength.Evaluate( m_JumpHoldTime ) );
                // Leave wall.
                EndWallRide( false );
                // Then jump up.
                SetJumping( targetVelocity, true, true, false );
            }
        }
    }

    /// <summary>
    /// The first lock cancels a charge that is already being held; later locks only raise the
    /// count.
    /// </summary>
    public void AddJumpLock()
    {
        if ( m_JumpLockCount == 0 && m_JumpHeld )
        {
            CancelJump();
        }
        
        m_JumpLockCount++;
        
        MoonBugHelper.Log( jf.axu(375668124) + m_JumpLockCount );
    }

    /// <summary>
    /// An unmatched release logs an error and leaves the count at 0.
    /// </summary>
    public void ReleaseJumpLock()
    {
        MoonBugHelper.Log( jf.axu(375668082) + m_JumpLockCount );
        if ( m_JumpLockCount > 0 )
        {
            m_JumpLockCount--;
        }
        else
        {
            MoonBugHelper.LogError( jf.axu(375668052) );
        }
    }

    /// <summary>
    /// A jump needs no lock, no active wall ride, and either ground contact or remaining grace
    /// time.
    /// </summary>
    bool CanJump()
    {
        return !IsJumpBlocked && !WallGrindActive && ( m_OnGround || m_JumpGraceTimer > 0f );
    }

    /// <summary>
    /// Acts only while the crouch animation is playing. A manual trick in progress is reset and its
    /// combo ended before the character returns to the cycle animation.
    /// </summary>
    void EndJumpCrouch()
    {
        if ( m_MiderelAnimationManager.IsPlaying( AnimationName( PlayerAnimations.EndlessCrouch ) ) )
        {
            if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
                 SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Manual )
            {
                SingletonMonoBehaviour<TrickController>.Instance.Reset( false );
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo( false );
            }

            PlayAnimation( PlayerAnimations.Cycle );
        }
    }

    /// <summary>
    /// forceChargeDown is passed to the effects manager. All charge flags, the held flag and the
    /// hold time then go back to their idle values, and the charge sound is muted.
    /// </summary>
    void ResetJumpCharge( bool forceChargeDown )
    {
        m_PlayerEffectsMgr.EndJumpChargeMax( forceChargeDown );

        if ( SingletonMonoBehaviour<PerkController>.Instance.IsPerkActive( typeof ( Perk_WorldRecord ) ) )
            m_PowerCrouchPerk.Stop();
        else
            m_PowerCrouch.Stop();

        m_JumpCrouchStarted = false;
        m_JumpChargeSoundStarted = false;
        m_JumpChargedMax = false;
        m_JumpHeld = false;
        m_JumpHoldTime = 0f;

        if ( m_JumpChargeAudio != null )
        {
            m_JumpChargeAudio.volume = 0;
        }
    }

    protected override bool ControlsJump()
    {
        return true; // Player can jump
    }

    /// <summary>
    /// Returns true on every path. In the air, off the board prefix, during JumpAnimation, during
    /// the first 80% of the speed-up animation or during a manual trick it does nothing else;
    /// otherwise it starts the speed-up animation, action, boost, camera and particles.
    /// </summary>
    protected override bool ControlsDuck()
    {
        if ( !base.OnGround || AnimationPrefix != eAnimationPrefix.Board || m_MiderelState == eState.JumpAnimation )
            return true;
        // For example, a 1 s speed-up animation blocks a repeat until 0.8 s of it have played.
        if ( m_MiderelAnimationManager.IsPlaying( jf.axu(375661311) ) &&
             m_MiderelAnimationManager.GetAnimationState( m_MiderelAnimationManager.CurrentAnimation ).time < m_MiderelAnimationManager.GetAnimationLength( m_MiderelAnimationManager.CurrentAnimation ) * 0.8f )
            return true;

        if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
             SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Manual )
            return true;

        PlayAnimation( jf.axu(375661251) );
        DoAction( eAction.SpeedUp );
        // The boost lasts as long as the speed-up animation, and doBoost is false, so speed
        // accelerates toward the overspeed target instead of jumping to it.
        BoostSpeed( m_MiderelAnimationManager.GetAnimationLength( jf.axu(375661311) ), false );
        // UpdatePosition rewrites the target on every Running frame, so the lasting effect comes
        // from m_OverspeedTime rather than from this assignment.
        TargetVelocity = m_OverspeedVelocity;
        PlayAnimationQueued( PlayerAnimations.Cycle, true );

        m_CameraBehaviour = jf.axu(375661277);
        SetCameraBehaviour( m_CameraBehaviour, true );
        SpeedParticles( true );

        return true;
    }

    protected override bool ControlsTap()
    {
        return true; // Player taps are recorded
    }

    #endregion

    #region Public Functions - Jumping

    // P = Position, V = Velocity, a = Acceleration, d = drag, s = Speed
    // P2 = P1 + V1 - ( 1/2 ) * ( a * ( T2 - T1 ) * ( V1 + V2 ) )
    // V2 = V1 + ( a * ( T2 - T1 ) )
    // V1 = d * s + V2
    // s  = a * ( T2 - T1 ) + V1
    // P2 - P1 = Distance
    public static void CalculateDistanceToTargetVelocity( float V1, float V2, float T, float d, out float Distance, out float Time )
    {
        // Steps velocity from V1 toward V2 by d * T per iteration, adding d * velocity to the
        // distance and d to the time, and scales the last step by the fraction needed to land
        // exactly on V2. For example, V1 10, V2 12, T 4 and d 0.25 give 2.75 then 3.0, a distance
        // of 5.75 in 0.5. A negative T throws.
        if ( T < 0.0f )
        {
            throw new System.Exception( jf.axu(375661219) );
        }

        float nhVelocity = V1;
        float nhDistance = 0.0f;
        Time = 0.0f;

        // A V2 equal to V1 falls into the second branch, whose loop never runs, giving zero
        // distance and zero time.
        if ( V2 > V1 )
        {
            while ( nhVelocity < V2 )
            {
                float nhDelta = d * T;

                if ( nhVelocity + nhDelta < V2 )
                {
                    nhVelocity += d * T;

                    // Calculate the euler distance traveled in the delta velocity.
                    nhDistance += d * nhVelocity;
                    Time += d;
                }
                else
                {
                    // Calculate the fraction of the step needed to reach the target velocity.
                    float nhTimeToTarget = ( V2 - nhVelocity ) / nhDelta;

                    nhVelocity = V2;

                    nhDistance += nhTimeToTarget * d * nhVelocity;
                    Time += nhTimeToTarget * d;
                }
            }
        }
        else
        {
            // Mirror of the branch above for slowing down, with the final step scaled the same
            // way.
            while ( nhVelocity > V2 )
            {
                float nhDelta = d * T;
                if ( nhVelocity - nhDelta > V2 )
                {
                    nhVelocity -= d * T;

                    // Calculate the euler distance traveled in the delta velocity.
                    nhDistance += d * nhVelocity;
                    Time += d;
                }
                else
                {
                    // Calculate the fraction of the step needed to reach the target velocity.
                    float nhTimeToTarget = ( nhVelocity - V2 ) / nhDelta;

                    nhVelocity = V2;

                    nhDistance += nhTimeToTarget * d * nhVelocity;
                    Time += nhTimeToTarget * d;
                }
            }
        }

        Distance = nhDistance;
    }

    /// <summary>
    /// maxHeight will be the max height that the player achieves.
    /// The return vector positions are the positions on the jump curve.
    /// </summary>
    public List<Vector3> CalculateApproxLocalJumpPositions( float sampleTimestep, float avgVelocity, float jumpVelocity ,bool addEnd, out float maxHeight )
    {
        // Samples an arc from height 0. Each step adds velocity times the step, subtracts gravity
        // times mass times the step, and decays velocity by that force times drag times the step,
        // while distance grows by avgVelocity times the step. The first sample below 0 ends the
        // loop unrecorded; for example, step 1/30, velocity 40 and force 20 give a first rise of
        // 0.667.
        float gravityForce = m_Gravity * m_Mass;
        List<Vector3> jumpPositions = new List<Vector3>( 60 );

        float jumpDelta = 0f;
        float distance = 0f;

        maxHeight = 0f; // return value

        while ( jumpDelta >= 0.0f )
        {
            jumpPositions.Add( new Vector3( 0, jumpDelta, distance ) );

            jumpDelta += jumpVelocity * sampleTimestep;
            jumpVelocity -= gravityForce * m_Drag * sampleTimestep;
            jumpDelta -= gravityForce * sampleTimestep;

            distance += sampleTimestep * avgVelocity;

            // maxHeight tracks the largest post-step height, so it stays 0 if the first step
            // already goes negative.
            if ( maxHeight < jumpDelta )
                maxHeight = jumpDelta;
        }

        // Interpolates where the arc crosses 0 between the last kept sample and the first negative
        // one; for example, heights 0.5 at z 10 and -0.5 at z 11 give an end point at z 10.5.
        if ( addEnd )
        {
            float prevHeight = jumpPositions[jumpPositions.Count - 1].y;
            float nextHeight = jumpDelta;

            float frac = ( 0f - prevHeight ) / ( nextHeight - prevHeight );
            float prevDist = jumpPositions[jumpPositions.Count - 1].z;
            distance = prevDist + frac * ( distance - prevDist );

            jumpPositions.Add( new Vector3( 0, 0, distance ) );
        }

        return jumpPositions;
    }

    /// <summary>
    /// heightMax will be overwritten by the greatest height reached
    /// </summary>
    public List<Vector3> CalculateApproxLocalJumpPositions( float sampleTimestep, float avgVelocity, float jumpVelocity, float z_pos, bool addEnd, out float heightMax )
    {
        // Uses the same stepping as the overload above, but starts from the height passed in z_pos
        // and adds no end point; SetJumping passes a world y here, so its heights are in that
        // frame.
        float gravityForce = m_Gravity * m_Mass;
        List<Vector3> jumpPositions = new List<Vector3>( 60 );

        float jumpDelta = z_pos;
        float distance = 0f;

        heightMax = 0f;

        while ( jumpDelta >= 0.0f )
        {
            jumpPositions.Add( new Vector3( 0, jumpDelta, distance ) );

            jumpDelta += jumpVelocity * sampleTimestep;
            jumpVelocity -= gravityForce * m_Drag * sampleTimestep;
            jumpDelta -= gravityForce * sampleTimestep;

            distance += sampleTimestep * avgVelocity;

            if ( heightMax < jumpDelta )
                heightMax= jumpDelta;

        }

        return jumpPositions;
    }

    /// <summary>
    /// Pitch of a direction in the transform's local y/z plane, offset by -90 and wrapped to (-180,
    /// 180]; local up gives 0 and local forward gives -90.
    /// </summary>
    float CalculateLocalAngle( Transform transform, Vector3 angle )
    {
        Vector3 vAngle = transform.InverseTransformDirection( angle );

        float deg = Mathf.Rad2Deg * Mathf.Atan2( vAngle.y, vAngle.z ) - 90;

        while ( deg <= -180 )
        {
            deg += 360;
        }

        while ( deg > 180 )
        {
            deg -= 360;
        }

        return deg;
    }

    public float SkateboardAngleLocalToPlayer()
    {
        return m_SkateboardAngleController.CalculatedAngleLocal;
    }

    /// <summary>
    /// Comparison that sorts hits nearest first, treating nearly equal distances as equal.
    /// </summary>
    int SortByDistance( RaycastHit a, RaycastHit b )
    {
        if ( Mathf.Approximately( a.distance, b.distance ) )
        {
            return 0;
        }
        else if ( a.distance < b.distance )
        {
            return -1;
        }

        return 1;
    }

    /// <summary>
    /// Unless ignoreInside is set, hits at a distance of about 0, which Unity reports for casts
    /// that start inside a collider, are skipped. Returns false when no hit remains, leaving
    /// closestHit at its default.
    /// </summary>
    bool GetClosestHit( IEnumerable<RaycastHit> nearH, out RaycastHit closestHit, bool ignoreInside )
    {
        closestHit = new RaycastHit();

        float closestDistance = float.MaxValue;
        foreach ( RaycastHit nh in nearH )
        {
            // Get the closest non-penetrating hit distance.
            if ( !ignoreInside && Mathf.Approximately( nh.distance, 0f ) )
            {
                continue;
            }

            if ( nh.distance < closestDistance )
            {
                closestHit = nh;
                closestDistance = closestHit.distance;

            }
        }

        return ( closestDistance != float.MaxValue );
    }

    bool IsOutsideHit( RaycastHit hit )
    {
        return !Mathf.Approximately( hit.distance, 0f );
    }

    /// <summary>
    /// Movement for one frame, by state. Running does the full floor and landing resolution,
    /// Animation plays a track animation, RunSuccessful turns the character, and the other states
    /// leave the offset alone; every state then updates the shadow and camera height and applies
    /// the transforms.
    /// </summary>
    void UpdatePosition()
    {
        switch ( m_MiderelState )
        {
            case eState.Stopped:
                break;

            case eState.Running:
            {
                // Starts from the transform's current local position, so changes made to it
                // elsewhere are kept.
                m_LocalOffset = m_MiderelTransform.localPosition;
                m_ChildRotation = Quaternion.identity;

                // Height before this frame's vertical step; it is used to tell rising from falling
                // and as the base of the floor cast.
                float previousHeight = m_LocalOffset.y;

                UpdateVerticalMovement();

                // Heights within 0.001 of the lane are snapped to 0, so the grounded branch below
                // can take over.
                if ( m_LocalOffset.y <= 0.001f )
                {
                    m_LocalOffset.y = 0f;
                }

                if ( OnPlayerTravelled != null )
                {
                    OnPlayerTravelled( CurrentVelocityDelta );
                }

                // End air tricks when about to land
                if ( SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled && !SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress )
                {
                    // Air tricks end either on touching ground or, while descending, when a ray
                    // along the fall direction finds floor within m_AboutToLandDistance; the whole
                    // check is skipped during a quarter-pipe jump.
                    bool aboutToLand = false;

                    if ( m_OnGround )
                    {
                        aboutToLand = true;
                    }
                    else if ( Descending )
                    {
                        // The fall direction comes from this frame's drop and forward distance;
                        // for example, a 0.1 drop over 0.3 forward is about 71.6 degrees from
                        // straight down, clamped to m_AboutToLandMaxAngle. The ray is then pitched
                        // forward by that angle from the character's down.
                        Vector3 fallDirection = new Vector3( 0f, m_LocalOffset.y - previousHeight, CurrentVelocityDelta );
                        fallDirection.x = 0f;
                        fallDirection.Normalize();

                        float fallAngle = Vector2.Angle( Vector2.down, new Vector2( fallDirection.z, fallDirection.y ) );
                        if ( fallAngle > m_AboutToLandMaxAngle )
                        {
                            fallAngle = m_AboutToLandMaxAngle;
                        }

                        fallDirection = Quaternion.Euler( -fallAngle, 0f, 0f ) * m_MiderelTransform.rotation * Vector3.down;

                        // Cast from the centre line, at the lane height plus the previous height.
                        RaycastHit[] landHits = m_CastVisualiser.RaycastAll( jf.axu(375661146), new Vector3( 0f, m_InterpolatedLanePosition.y + previousHeight, m_InterpolatedLanePosition.z ), fallDirection, m_AboutToLandDistance, FloorLayerMask );
                        aboutToLand = landHits.Length > 0;
                    }

                    if ( aboutToLand )
                    {
                        SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = false;
                        SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375765347), true );
                        m_TargetVelocity = m_DefaultMaxVelocity;
                    }
                }

                float boardAngleToPlayer = SkateboardAngleLocalToPlayer();

                // For example, 15 gives 1/15 = 0.0667 s; a slower frame uses its own deltaTime, so
                // the cast still covers the whole step.
                float castTimestep = 1f / m_CollisionMinFPS;
                if ( castTimestep < Time.deltaTime )
                {
                    if ( DebugLogCollisions )
                    {
                        MoonBugHelper.LogWarning( string.Format( jf.axu(375661096), Time.frameCount, Time.deltaTime, castTimestep ) );
                    }

                    castTimestep = Time.deltaTime;
                }

                // Despite its name, this is forward distance per cast step; for example, 10
                // units/s times 0.0667 s is 0.667.
                float heightFloorCast = CurrentVelocity * castTimestep;//Distance travelled in one cast step
                // Vertical reach needed to catch a slope of m_FloorMaxSlopeAngle over that step;
                // for example, tan 32.5° ≈ 0.637, times (0.667 + 0.1), plus 0.05 gives about
                // 0.539.
                float boxCastFloorDist = Mathf.Tan( Mathf.Deg2Rad * m_FloorMaxSlopeAngle ) * Mathf.Abs( heightFloorCast + m_FloorCastCapsuleRadius * 2f ) + m_FloorCastCapsuleRadius;

                //Calculate the angle error introduced by the angle of the board
                Vector3 trucksDif = m_Truck0.Transform.position - m_Truck1.Transform.position;
                float truckDist = trucksDif.magnitude;
                truckDist *= 0.5f; // Get half of distance.
                float boardAngle = m_SkateboardAngleController.CalculatedAngleLocal;
                if ( boardAngle < 0f )
                {
                    boardAngle *= -1;
                }

                // Height at which a truck sits above or below the board centre at the current
                // pitch; for example, a half-distance of 0.4 at 30 degrees gives 0.2.
                float cosErr = Mathf.Sin( Mathf.Deg2Rad * boardAngle ) * truckDist;

                float boxCastMoveDist;
                // Falling in the air uses one reach; on the ground or while rising it is doubled,
                // so the cast can hold onto floors that drop away below the board.
                if ( !base.OnGround && Descending )
                {
                    boxCastMoveDist = boxCastFloorDist + cosErr;
                }
                else
                {
                    boxCastMoveDist = ( boxCastFloorDist + cosErr ) * 2f;
                }

                // The cast starts above the previous height by the reach and the pitch error. A
                // body above that start raises it and lengthens the cast to match, and a body
                // below the cast's bottom lengthens it down to the body. For example, lane y 0,
                // previous height 1, reach 0.539 and pitch error 0.2 give a start of 1.739 and,
                // when falling, a distance of 0.739; a body at 0.8 extends that by 0.2 to 0.939.
                float highFloorCast = m_InterpolatedLanePosition.y + boxCastFloorDist + previousHeight + cosErr;
                float highDown = m_LocalOffset.y + m_InterpolatedLanePosition.y;
                if ( highDown > highFloorCast )
                {
                    float diff = highDown - highFloorCast;

                    boxCastMoveDist += diff;

                    highFloorCast = highDown;
                }
                else if ( highDown < highFloorCast - boxCastMoveDist )
                {
                    float diff = highFloorCast - boxCastMoveDist - highDown;
                    boxCastMoveDist += diff;
                }

                // Each truck keeps its highest floor hit, which the floorcast helpers at the end
                // of the class read back.
                RaycastHit? leftHit = FindHighestFloorHit( jf.axu(375661422), m_Truck0.Transform.position, highFloorCast, boxCastMoveDist );
                RaycastHit? rightHit = FindHighestFloorHit( jf.axu(375661422), m_Truck1.Transform.position, highFloorCast, boxCastMoveDist );

                m_Truck0.WasHit = leftHit != null;
                if ( leftHit != null )
                    m_Truck0.HitInfo = leftHit.Value;

                m_Truck1.WasHit = rightHit != null;
                if ( rightHit != null )
                    m_Truck1.HitInfo = rightHit.Value;

                Vector3 centreTruck = Vector3.zero;

                // The floor point is the midpoint between the trucks when both hit, or is
                // extrapolated from one truck along the board pitch.
                bool lFloorCasted = FloorcastHasHitSomething();
                float lPosOverFloor = 0f;
                if ( lFloorCasted )
                {
                    centreTruck = GetFloorcastCenterPos();
                    lPosOverFloor = centreTruck.y;
                }

                // While descending into the jump lane, sphere casts along the centre line from
                // both trucks look for a landing higher than the current floor; taking that
                // landing ends the lane change.
                if ( CanChangeLanesDuringJump && Descending )
                {
                    m_LaneChangeHits.Clear();
                    m_LaneChangeHits.AddRange( FloorSphereCast( jf.axu(375661425), new Vector3( 0f, m_Truck0.Transform.position.y, m_Truck0.Transform.position.z ), highFloorCast, boxCastMoveDist ) );
                    m_LaneChangeHits.AddRange( FloorSphereCast( jf.axu(375661425), new Vector3( 0f, m_Truck1.Transform.position.y, m_Truck1.Transform.position.z ), highFloorCast, boxCastMoveDist ) );

                    RaycastHit hit;
                    if ( GetClosestHit( m_LaneChangeHits, out hit, false ) )
                    {
                        Vector3 point = hit.point;

                        if ( lPosOverFloor < point.y )
                        {
                            CanChangeLanesDuringJump = false;

                            centreTruck = hit.point;

                            lFloorCasted = true;

                            Vector3 hitPoint = hit.point;
                            lPosOverFloor = hitPoint.y;
                        }
                    }
                }

                // A capsule between the two trucks' z positions, dropped 50 units from the cast
                // start on the centre line, gives the ground height used by the lane offset.
                RaycastHit[] upHit = m_CastVisualiser.CapsuleCastAll( jf.axu(375661400), new Vector3( 0f, highFloorCast, m_Truck0.Transform.position.z ), new Vector3( 0f, highFloorCast, m_Truck1.Transform.position.z ), m_FloorCastCapsuleRadius, Vector3.down, 50f, FloorLayerMask );

                RaycastHit closestHit;
                if ( GetClosestHit( upHit, out closestHit, false ) )
                {
                    Vector3 point = closestHit.point;
                    m_GroundHeight = point.y;
                }
                else
                {
                    m_GroundHeight = 0.0f;
                }

                // This is the grounded path, taken when any truck found floor or the height is 0;
                // otherwise the airborne path below runs.
                if ( lFloorCasted || m_LocalOffset.y <= 0.001f )
                {
                    Collider lLastHit = null;

                    if ( lFloorCasted )
                    {
                        bool nEffDist = false;

                        // Snaps onto the floor when the body has sunk below it, and also whenever
                        // the character is falling.
                        if ( m_LocalOffset.y + m_InterpolatedLanePosition.y < lPosOverFloor )
                        {
                            nEffDist = true;
                        }

                        if ( m_NewJumpEnabled ? GetJumpHandler().IsDescending : ( m_JumpVelocity <= m_GravityScale ) )
                        {
                            nEffDist = true;
                        }

                        if ( nEffDist )
                        {
                            // Keep miderel on the floor
                            m_LocalOffset.y = lPosOverFloor - m_InterpolatedLanePosition.y;
                        }

                        // The first truck's collider, or the only one that hit, drives the grind
                        // and landing decisions below; every collider not on the ignored layer is
                        // added to m_LastCollider once.
                        Collider[] trHit = GetFloorcastHitColliders();
                        lLastHit = null;
                        if ( trHit != null )
                        {

                            lLastHit = trHit[0];

                            for ( int j = 0; j < trHit.Length; j++ )
                            {
                                if ( trHit[j].gameObject.layer != IgnoredFloorLayer && !m_LastCollider.Contains( trHit[j] ) )
                                {
                                    m_LastCollider.Add( trHit[j] );
                                }
                            }
                        }
                    }

                    // Are we falling?
                    if ( ( m_NewJumpEnabled ? GetJumpHandler().IsDescending : m_JumpVelocity <= m_GravityScale ) )
                    {
                        // Landing on, or riding, a grind-tagged floor while falling.
                        if ( lFloorCasted && lLastHit != null && Tags.HasTagGrind( lLastHit ) )
                        {
                            bool lYouLose = false;

                            // With any-time air tricks, an unfinished air trick is a crash unless
                            // grinds forgive it, in which case the trick is ended. Without them,
                            // any active air trick turns the grind into a crash.
                            if ( SingletonMonoBehaviour<TrickController>.Instance.AnyTimeAirTricks )
                            {
                                if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
                                     SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Air )
                                {
                                    if ( !SingletonMonoBehaviour<TrickController>.Instance.ActiveTrickCompleteEnough &&
                                         !SingletonMonoBehaviour<TrickController>.Instance.AnyTimeAirTricksForgivableGrinds )
                                    {
                                        ObstacleHit( jf.axu(375661375), lLastHit, true );
                                    }
                                    else
                                    {
                                        SingletonMonoBehaviour<TrickController>.Instance.EndActiveTrick();
                                    }
                                }
                            }
                            else if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
                                      SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Air )
                            {
                                lYouLose = true;
                            }

                            if ( lYouLose )
                                ObstacleHit( jf.axu(375661328), lLastHit, true );
                            else
                            {
                                // The first grind frame switches to the Grind prefix and plays the
                                // grind start animation before the cycle; later frames only add
                                // grind time.
                                switch ( AnimationPrefix )
                                {
                                    case eAnimationPrefix.Board:
                                        SetAnimPrefix( eAnimationPrefix.Grind );
                                        m_MiderelAnimationManager.PlayAnimation( jf.axu(375660797), false, true, false );
                                        PlayAnimationQueued( PlayerAnimations.Cycle, true );

                                        break;
                                    case eAnimationPrefix.Grind:
                                        m_GrindDistance += Time.deltaTime; //Counts how much time has been spent grinding
                                        break;
                                }

                                // TryGrind runs only while not already grinding, so staying on a
                                // rail over many frames does not restart the grind.
                                if ( !m_Grinding )
                                {
                                    TryGrind( lLastHit );
                                }
                            }
                        }
                        else
                        {
                            // On a floor that is not a grind, an active grind ends and the Grind
                            // prefix returns to Board.
                            if ( m_Grinding ) // Are we grinding?
                            {
                                // We've left the grind, stop grinding.
                                TryDeGrind( false );
                            }

                            switch ( AnimationPrefix )
                            {
                                case eAnimationPrefix.Grind:
                                    SetAnimPrefix( eAnimationPrefix.Board );

                                    // If an animation of this type is still playing on the way off
                                    // the rail, it is logged and treated as a crash; otherwise the
                                    // exit animation is queued before the cycle.
                                    if ( m_MiderelAnimationManager.IsPlayingTypeOf( jf.axu(375660767) ) )
                                    {
                                        MoonBugHelper.LogError( jf.axu(375660710) );

                                        ObstacleHit( jf.axu(375661328), lLastHit, true );
                                    }
                                    else
                                    {
                                        m_MiderelAnimationManager.PlayAnimation( jf.axu(375660667), false, false, false );
                                        PlayAnimationQueued( PlayerAnimations.Cycle, true );
                                    }
                                    break;
                            }
                        }

                        // First grounded frame after being airborne. An unfinished air trick
                        // crashes; otherwise the landing animation, jump reset, Land action,
                        // camera and trick controller are all updated.
                        if ( !m_OnGround )
                        {
                            if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null &&
                                 !SingletonMonoBehaviour<TrickController>.Instance.ActiveTrickCompleteEnough &&
                                 SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type == TrickData.TrickType.Air )
                            {
                                DebugLogCollision( jf.axu(375661328), lLastHit );
                                ObstacleHit( jf.axu(375661328), lLastHit, true );
                                return;
                            }

                            // When a jump animation is playing or queued and the cycle is not
                            // queued, an ascending jump with no landing queued gets the landing
                            // animation and then the cycle; other cases go straight to the cycle.
                            if ( IsAnimationOfTypePlaying( PlayerAnimations.EndlessJumpAscend ) ||
                                 m_MiderelAnimationManager.CurrentAnimation == AnimationName( jf.axu(375660613) ) ||
                                 m_MiderelAnimationManager.IsAnimInQueue( AnimationName( jf.axu(375660613) ), true ) ||
                                 m_MiderelAnimationManager.IsAnimInQueue( AnimationName( jf.axu(375660590) ), true ) )
                            {
                                if ( !m_MiderelAnimationManager.IsAnimInQueue( AnimationName( PlayerAnimations.Cycle ), false ) )
                                {
                                    if ( IsAnimationOfTypePlaying( PlayerAnimations.EndlessJumpAscend ) &&
                                         !m_MiderelAnimationManager.IsAnimInQueue( AnimationName( jf.axu(375660613) ), true ) &&
                                         !m_MiderelAnimationManager.IsAnimInQueue( AnimationName( jf.axu(375660590) ), true ) )
                                    {
                                        PlayAnimation( jf.axu(375660590) );
                                        PlayAnimationQueued( PlayerAnimations.Cycle, true );
                                    }
                                    else
                                    {
                                        PlayAnimation( PlayerAnimations.Cycle );
                                    }
                                }
                            }
                            // Same crash rule as when leaving a rail: landing while an animation
                            // of this type plays counts as a hit.
                            if ( m_MiderelAnimationManager.IsPlayingTypeOf( jf.axu(375660767) ) )
                            {
                                MoonBugHelper.LogError( jf.axu(375660599) );

                                ObstacleHit( jf.axu(375661328), lLastHit, true );
                                return;
                            }

                            m_OnGround = true;

                            if ( m_NewJumpEnabled )
                            {
                                GetJumpHandler().Reset();
                            }
                            else
                            {
                                // The old arc keeps any upward velocity above rest and raises only
                                // lower values to the resting value.
                                if ( m_JumpVelocity <= m_GravityScale )
                                    m_JumpVelocity = m_GravityScale;
                            }

                            SetDescending( false, false );

                            DoAction( eAction.Land );

                            if ( SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled )
                            {
                                SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = false;
                                SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375765347), true );

                                m_TargetVelocity = m_DefaultMaxVelocity;
                            }

                            SingletonMonoBehaviour<TrickController>.Instance.OnPlayerLanded();
                        }
                    }
                }
                else
                {
                    // Falling without support and not wall riding. If the board was grounded it
                    // has rolled off an edge, so the jump state is reset, and the descend
                    // animation starts once unless it is already playing.
                    if ( !m_WallGrindActive && ( previousHeight > m_LocalOffset.y ) ) // Moving down
                    {
                        if ( m_OnGround )
                        {
                            if ( m_NewJumpEnabled )
                            {
                                GetJumpHandler().Reset();
                            }
                            else
                            {
                                m_JumpVelocity = m_GravityScale;
                            }
                        }

                        if ( !Descending && !m_MiderelAnimationManager.IsPlaying( jf.axu(375667800) ) )
                        {
                            // If an animation of this type is playing, the descend animation is
                            // queued with blending; otherwise it plays directly.
                            if ( m_MiderelAnimationManager.IsPlayingTypeOf( jf.axu(375667825) ) )
                            {
                                m_MiderelAnimationManager.PlayAnimation( AnimationName( jf.axu(375660613) ), true, true, false );
                            }
                            else
                            {
                                PlayAnimation( jf.axu(375660613) );
                            }
                        }

                        SetDescending( true, false );
                    }

                    if ( m_OnGround )
                    {
                        if ( m_Grinding )
                        {
                            // We've left the ground while we thought we were grinding, stop grinding.
                            TryDeGrind( false );
                        }

                        // Rolling off an edge opens the grace window in which CanJump still
                        // succeeds.
                        if ( Descending ) // Miderel has just started falling down - set jump grace time
                        {
                            m_JumpGraceTimer = m_JumpGraceTime;
                            PlayAnimation( jf.axu(375660613) );
                        }
                    }

                    // Air distance accumulates only on airborne frames, so AirTime counts the
                    // distance spent off the floor.
                    m_AirDistance += CurrentVelocityDelta;
                    m_OnGround = false;
                }

                // For example, with a 10 degree threshold, a grounded board pitched at 15 degrees
                // targets the downhill speed and one at -12 targets the uphill speed; otherwise
                // overspeed or the default applies. The default is written unscaled, and the
                // getter applies the perk multiplier.
                if ( m_OnGround && boardAngleToPlayer > m_DownhillUphillMinAngle )
                {
                    TargetVelocity = m_DownhillMaxVelocity;
                }
                else if ( m_OnGround && boardAngleToPlayer < -m_DownhillUphillMinAngle )
                {
                    TargetVelocity = m_UphillMaxVelocity;
                }
                else if ( m_OverspeedTime > 0f )
                {
                    TargetVelocity = m_OverspeedVelocity;
                }
                else
                {
                    m_TargetVelocity = m_DefaultMaxVelocity;
                }

                m_ChildRotation = Quaternion.Euler( 0, 0, 0 );

                // An obstacle hit that ObstacleHit deferred while descending is forced through on
                // a later frame that is still descending, and is dropped once the descent ends.
                if ( m_PendingObstacle != null && Descending )
                {
                    ObstacleHit( m_PendingObstacle.tag, m_PendingObstacle, true );
                }
                else
                {
                    m_PendingObstacle = null;
                }

                // Loop audio follows the collider of the first truck floor hit; with no hit,
                // nothing changes.
                RaycastHit[] dnHit = GetFloorcastHitRaycasts(); // Floor hit

                UpdateAudioSurface( dnHit == null ? null : dnHit[0].collider );

                break;
            }

            case eState.Damaged:// Ragdoll
                break;

            // Advances a track animation. Once the duration has passed, the completion callback
            // runs once and is cleared. Before that, the offset moves back along z at a speed
            // easing from the target to 0, and its height follows the curve; for example, duration
            // 2 at time 1 samples the curve at 0.5, at half speed.
            case eState.Animation: // Miderel is running custom animation
            {
                m_AnimationTime += Time.deltaTime;
                if ( m_AnimationTime >= m_AnimationDuration )
                {
                    m_AnimationTime = m_AnimationDuration;
                    if ( m_OnAnimationComplete != null )
                    {
                        m_OnAnimationComplete();
                        m_OnAnimationComplete = null;
                    }
                }
                else
                {
                    m_ChildRotation = Quaternion.identity;
                    m_LocalOffset = Vector3.zero;
                    m_AnimationDistance -= Mathf.Lerp( TargetVelocity, 0f, ( 1f / m_AnimationDuration ) * m_AnimationTime ) * Time.deltaTime;
                    m_LocalOffset.z = m_AnimationDistance;
                    m_LocalOffset.y = m_AnimationCurve.Evaluate( ( 1f / m_AnimationDuration ) * m_AnimationTime );
                }
                break;
            }

            // Turns toward a yaw of +90, or -90 when running backwards, by speed times deltaTime
            // per frame, clamped so it does not overshoot; for example, from 0 at 180 degrees/s
            // and 0.02 s it turns 3.6 degrees.
            case eState.RunSuccessful:// Happens at end of endless race.
            {
                float canMiderelSpinFlip = 90;

                if ( !SingletonMonoBehaviour<GameController>.Instance.ForwardsMode )
                {
                    canMiderelSpinFlip *= -1;
                }

                Vector3 rot = m_MiderelTransform.localEulerAngles;

                float startAngle = FuzzMath.WrapAngle180( rot.y );
                float endAngle = FuzzMath.WrapAngle180( canMiderelSpinFlip );
                float diffAngle = endAngle - startAngle;
                float flip = 0;

                if ( !Mathf.Approximately( diffAngle, 0 ) )
                {
                    flip = Mathf.Sign( diffAngle ) * Time.deltaTime * ( base.OnGround ? m_GroundedRotationSpeed : m_InAirRotationSpeed );

                    if ( Mathf.Abs( flip ) > Mathf.Abs( diffAngle ) )
                        flip = diffAngle;
                }

                m_ChildRotation = Quaternion.Euler( 0, startAngle + flip, 0 );
                break;
            }
        }

        //Disable our shadow when we are grinding
        m_BobShadow.SetActive( m_OnGround && m_MiderelState != eState.JumpAnimation && !m_Grinding && !SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp && !m_Ragdoll.RagdollActive );

        // On the ground, the camera height eases toward the real height by 10 times deltaTime per
        // frame, about 17% at 60 fps. In the air it follows drops at once and follows rises only
        // once they exceed m_CameraPushHeight.
        if ( !m_EndTriggerReached ) // Move camera following Miderel
        {
            if ( m_OnGround )
            {
                m_MiderelHeight = Mathf.Lerp( m_MiderelHeight, m_LocalOffset.y, Time.deltaTime * 10f );
            }
            else if ( m_LocalOffset.y < m_MiderelHeight )
            {

                m_MiderelHeight = m_LocalOffset.y;
            }
            else if ( m_LocalOffset.y > m_MiderelHeight + m_CameraPushHeight )
            {
                m_MiderelHeight = m_LocalOffset.y - m_CameraPushHeight;
            }
        }

        // Hugos final position calculations
        ApplyTransforms();
    }

    /// <summary>
    /// Sphere-casts down from the given point and keeps the highest hit that did not start inside a
    /// collider; while a jump-lane change is allowed, colliders with one particular tag are
    /// skipped.
    /// </summary>
    RaycastHit? FindHighestFloorHit( string tag, Vector3 point, float height, float dist )
    {
        RaycastHit[] hits = FloorSphereCast( tag, point, height, dist );

        RaycastHit? highestHit = null;
        for ( int i = 0; i < hits.Length; i++ )
        {
            if ( !IsOutsideHit( hits[i] ) )
                continue;

            if ( highestHit != null )
            {
                if ( hits[i].point.y <= highestHit.Value.point.y )
                    continue;
            }

            if ( CanChangeLanesDuringJump && CanChangeLanesDuringJump && hits[i].collider.CompareTag( jf.axu(375661328) ) )
                continue;

            highestHit = hits[i];
        }

        return highestHit;
    }

    RaycastHit[] FloorSphereCast( string _layer, Vector3 point, float height, float dist )
    {
        Vector3 anchor = new Vector3( point.x, height, point.z );

        RaycastHit[] hits = m_CastVisualiser.SphereCastAll( _layer, anchor, m_FloorCastCapsuleRadius, Vector3.down, dist, FloorLayerMask );

        return hits;
    }

    /// <summary>
    /// Finds the track model for the floor collider, through TrackObjectCollision first and a
    /// TrackObjectModel parent otherwise, and maps the collider's physic material to a surface. The
    /// change is forced when no surface has been set yet, so the loop audio starts.
    /// </summary>
    void UpdateAudioSurface( Collider collider )
    {
        if ( collider )
        {
            PhysicMaterial material = collider.material;
            if ( material != null )
            {
                TrackObjectCollision trackCollision = collider.gameObject.GetComponentInParent<TrackObjectCollision>();
                TrackObjectModel model = null;
                if ( trackCollision != null )
                {
                    if ( trackCollision.trackObjectModel )
                    {
                        model = trackCollision.trackObjectModel;
                    }
                    else
                    {
                        MoonBugHelper.LogError( jf.axu(375660999) + trackCollision.name, trackCollision.gameObject );
                    }
                }
                else
                {
                    model = collider.gameObject.GetComponentInParent<TrackObjectModel>();
                    if ( model == null )
                    {
                        MoonBugHelper.LogError( jf.axu(375662333) + collider.name, collider.gameObject );
                    }
                }

                if ( model )
                {
                    ChangeAudioSurface( model.GetSurfaceMaterial( material ), m_CurrentSurface == null );
                }
            }
        }
    }

    /// <summary>
    /// While active, a wall ride replaces the jump arc entirely.
    /// </summary>
    void UpdateVerticalMovement()
    {
        if ( WallGrindActive )
        {
            UpdateWallRide();
        }
        else
        {
            UpdateJumpArc();
        }
    }

    /// <summary>
    /// Keeps the jump state just above rest so the floor logic does not see a fall, and sets the
    /// height from the ride curve over normalised time; for example, 1.2 s into a 2 s ride samples
    /// 0.6. Past half the ride, once the height drops below half its peak, the descend animation is
    /// queued, and at the full duration the ride ends as completed.
    /// </summary>
    void UpdateWallRide()
    {
        if ( m_NewJumpEnabled )
        {
            GetJumpHandler().Reset();
        }
        else
        {
            m_JumpVelocity = m_GravityScale + 1f;
        }

        m_wallRideTime += Time.deltaTime;

        float rideHeight = CurrentWallRide.m_wallRideHeight.Evaluate( m_wallRideTime / CurrentWallRide.m_wallRideDuration );
        m_WallRideMaxHeight = Mathf.Max( rideHeight, m_WallRideMaxHeight );
        m_LocalOffset.y = m_WallGrindStartHeight + rideHeight;

        if ( m_wallRideTime > CurrentWallRide.m_wallRideDuration * 0.5f && rideHeight < m_WallRideMaxHeight * 0.5f && !m_MiderelAnimationManager.IsAnimInQueue( jf.axu(375667800), true ) )
        {
            m_MiderelAnimationManager.PlayAnimation( jf.axu(375667800), false, false, false );
        }

        if ( m_wallRideTime >= CurrentWallRide.m_wallRideDuration )
        {
            EndWallRide( true );
        }
    }

    /// <summary>
    /// Resets the jump and ride timers, hides the effect, clears both wall flags, restarts the
    /// skating loop and restores the default camera; completed is passed on to the trick
    /// controller.
    /// </summary>
    void EndWallRide( bool completed )
    {
        m_JumpVelocity = m_GravityScale;
        m_wallRideTime = 0f;
        m_JumpHoldTime = 0f;
        m_WallGrindEffect.SetActive( false );
        m_WallGrindActive = false;
        m_WallGrindAvailable = false;
        StartGrindAudio( m_SkatingPattern );
        SingletonMonoBehaviour<TrickController>.Instance.StopWallGrinding( null, completed );
        SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375765347), true );
    }

    /// <summary>
    /// Selects data by index and creates a new instance only when the cached one was built from
    /// different data; with no valid data, the old instance is returned, which may be null.
    /// </summary>
    JumpHandlerInstance GetJumpHandler()
    {
        JumpHandlerData data = null;
        if ( m_NewJumpHandlerIndex >= 0 && m_NewJumpHandlerIndex < m_NewJumpDatas.Length )
        {
            data = m_NewJumpDatas[m_NewJumpHandlerIndex];
        }

        if ( m_JumpHandler == null || m_JumpHandler.DataBase != data )
        {
            if ( data != null )
            {
                m_JumpHandler = data.CreateHandlerInstance();
            }
        }

        return m_JumpHandler;
    }

    /// <summary>
    /// The new path resets the handler while grounded and lets it produce the next height. The old
    /// path is an Euler step: velocity adds height, drag decays velocity and gravity subtracts
    /// height. For example, velocity 40, gravity 20, drag 0.5 and 0.02 s give +0.8, then a velocity
    /// of 39.8, then -0.4, a net rise of 0.4.
    /// </summary>
    void UpdateJumpArc()
    {
        if ( m_NewJumpEnabled )
        {
            if ( m_OnGround )
            {
                GetJumpHandler().Reset();
            }

            m_LocalOffset.y = GetJumpHandler().Update( m_LocalOffset.y, Time.deltaTime );
        }
        else
        {
            m_LocalOffset.y += m_JumpVelocity * Time.deltaTime;
            m_JumpVelocity -= m_GravityScale * m_Drag * Time.deltaTime;
            m_LocalOffset.y -= m_GravityScale * Time.deltaTime;

            // Velocity is floored at 0, so once it is spent the fall continues at the constant
            // gravity rate rather than accelerating.
            if ( m_JumpVelocity < 0f )
            {
                m_JumpVelocity = 0f;
            }
        }
    }

    /// <summary>
    /// Writes the frame's results to the transforms. The floor cast position is read before the
    /// character moves, so it holds the previous position for UpdateObstacleCollisions.
    /// </summary>
    void ApplyTransforms()
    {
        m_FloorCastPosition = GetFloorCastPosition();
        m_FloorPosition = m_InterpolatedLanePosition + m_InterpolatedLaneOrientation * Vector3.up * m_MiderelHeight;

        m_FloorTransform.position = m_FloorPosition;
        m_FloorTransform.rotation = m_InterpolatedLaneOrientation;

        m_MiderelTransformRoot.position = m_InterpolatedLanePosition;
        m_MiderelTransformRoot.rotation = m_InterpolatedLaneOrientation;

        m_MiderelTransform.localPosition = m_LocalOffset;
        m_MiderelTransform.localRotation = m_ChildRotation;

        m_MiderelMidPoint.localPosition = m_MiderelTransform.position + Vector3.up;

        // Records the collision transform's old position just before moving it.
        m_PreviousCollisionPosition = m_MiderelCollisionTransform.position;
        m_MiderelCollisionTransform.position = m_MiderelTransform.position;
        m_MiderelCollisionTransform.rotation = m_MiderelTransform.rotation;

        m_SkateboardAngleController.Transform.position = m_MiderelTransform.position;
    }

    /// <summary>
    /// During a jump-lane change the cast is taken at x = -1; otherwise it is on the centre line,
    /// at the character's height and z.
    /// </summary>
    Vector3 GetFloorCastPosition()
    {
        return new Vector3( CanChangeLanesDuringJump ? -1f : 0f, m_MiderelTransform.position.y, m_MiderelTransform.position.z );
    }

    /// <summary>
    /// The capsule bottom is raised or lowered by the board pitch over half the truck distance; for
    /// example, a -30 degree board with trucks 0.8 apart adds 0.2.
    /// </summary>
    public Vector3 GetObstacleCastBottom()
    {
        float truckDist = ( m_Truck0.Transform.position - m_Truck1.Transform.position ).magnitude;
        truckDist *= 0.5f;

        float heightOffset = Mathf.Sin( Mathf.Deg2Rad * -m_SkateboardAngleController.CalculatedAngleLocal ) * truckDist;
        return m_MiderelCollisionTransform.TransformPoint( new Vector3( m_ObstacleCastPlayerOffset.x, m_ObstacleCastPlayerOffset.y + heightOffset, m_ObstacleCastPlayerOffset.z ) );
    }

    public Vector3 GetObstacleCastTop()
    {
        return m_MiderelCollisionTransform.TransformPoint( m_ObstacleCastPlayerOffset + Vector3.up * m_ObstacleCastHeight );
    }

    /// <summary>
    /// Measures motion since the last ApplyTransforms in root space and pitches the cast upward by
    /// the climb angle, clamped so it never pitches down. The capsule starts behind by that motion
    /// and sweeps forward 1.5 times it; for example, 0.2 forward and 0.05 up give about 14 degrees
    /// and a 0.3 sweep starting 0.2 back. The hits go to CollisionsSystem with the argument 10.
    /// </summary>
    void UpdateObstacleCollisions()
    {
        Vector3 castPosition = GetFloorCastPosition();

        Vector3 jMiderelRigsVel = m_MiderelTransformRoot.InverseTransformVector( castPosition - m_FloorCastPosition );
        float lCorrectionAngle = Mathf.Rad2Deg * Mathf.Atan2( jMiderelRigsVel.y, jMiderelRigsVel.z );
        if ( lCorrectionAngle < 0f )
        {
            lCorrectionAngle = 0f;
        }

        Quaternion q = Quaternion.Euler( -lCorrectionAngle, 0f, 0f );

        float lMaxDistance = jMiderelRigsVel.z * 1.5f;

        Vector3 jRayDirection = m_MiderelTransformRoot.TransformDirection( q * Vector3.forward );
        Vector3 jVelocityDir = m_MiderelTransformRoot.TransformDirection( q * Vector3.forward * -jMiderelRigsVel.z );

        RaycastHit[] lHits = m_CastVisualiser.CapsuleCastAll( jf.axu(375662148), GetObstacleCastBottom() + jVelocityDir, GetObstacleCastTop() + jVelocityDir, m_ObstacleCastRadius, jRayDirection, lMaxDistance, ObstacleCastLayerMask );
        CollisionsSystem( lHits, 10 );
    }

    /// <summary>
    /// Returns to the board prefix, plays the hurt animation at once, queues the cycle and slows
    /// the character.
    /// </summary>
    public void PlayHurtAnims()
    {
        SetAnimPrefix( eAnimationPrefix.Board );
        PlayAnimationInstant( jf.axu(375662124), true );
        PlayAnimationQueued( PlayerAnimations.Cycle, true );
        m_CurrentVelocity *= m_VelocityCollisionFactor;
    }

    public void HurtMiderelSoft( TrackObjectCollision trackObject, bool hurt = true )
    {
    }

    /// <summary>
    /// Trigger hits found by casts are handled exactly like direct trigger enters on the hit
    /// collider.
    /// </summary>
    public override void OnTriggerEnterInternal( RaycastHit hit, int index )
    {
        OnTriggerEnterInternal( hit.collider );
    }

    /// <summary>
    /// The exit message to the collider needs no receiver; only trigger-layer colliders get further
    /// handling.
    /// </summary>
    public override void OnTriggerExitInternal( Collider collider )
    {
        collider.SendMessage( jf.axu(375662139), collider, SendMessageOptions.DontRequireReceiver );

        if ( collider.gameObject.layer == TriggerLayer )
        {
            OnTrackTriggerExit( collider );
        }
    }

    /// <summary>
    /// Running eases the current speed toward TargetVelocity; for example, 8 toward 10 with
    /// acceleration 5 over 0.02 s gives 8.1. Stopped, Animation and RunSuccessful zero the speed,
    /// and every state except JumpAnimation then travels.
    /// </summary>
    void UpdateVelocity()
    {
        switch ( m_MiderelState )
        {
            case eState.Running:
                if ( m_DebugVelocityOverride >= 0f )
                {
                    m_CurrentVelocity = m_DebugVelocityOverride;
                }
                else
                {
                    if ( m_OverspeedTime > 0f )
                    {
                        m_OverspeedTime -= Time.deltaTime;
                        if ( m_OverspeedTime <= 0f )
                        {
                            m_CameraBehaviour = jf.axu(375765347);
                            SetCameraBehaviour( m_CameraBehaviour, true );
                            SpeedParticles( false );
                        }
                    }

                    if ( m_CurrentVelocity < TargetVelocity )
                    {
                        m_CurrentVelocity += m_Acceleration * Time.deltaTime;
                        if ( m_CurrentVelocity >= TargetVelocity )
                        {
                            m_CurrentVelocity = TargetVelocity;
                        }
                    }
                    else if ( m_CurrentVelocity > TargetVelocity )
                    {
                        m_CurrentVelocity -= m_Deceleration * Time.deltaTime;
                    }

                    // On-screen debug text showing speed, acceleration and target.
                    MoonBug.CustomText( 0, m_CurrentVelocity.ToString( jf.axu(375662095) ) );
                    MoonBug.CustomText( 1, m_Acceleration.ToString( jf.axu(375662095) ) );
                    MoonBug.CustomText( 2, TargetVelocity.ToString( jf.axu(375662095) ) );
                }
                break;

            case eState.Stopped:
            case eState.Animation:
            case eState.RunSuccessful:
                m_CurrentVelocity = 0f;
                break;
        }

        if ( m_MiderelState != eState.JumpAnimation )
        {
            Travel( CurrentVelocityDelta );
        }
    }

    /// <summary>
    /// The sideways shift applies only while a jump-lane change is allowed and the board is
    /// airborne or the curve gives a leftward shift; otherwise 0 is returned. Height above ground
    /// is divided by the scale before sampling; for example, height 2, ground 0.5 and scale 0.5
    /// sample the curve at 3.
    /// </summary>
    float CalculateLaneXOffset()
    {
        float height = m_LocalOffset.y + m_InterpolatedLanePosition.y;
        float offset = -m_xOffsetByHeight.Evaluate( ( height - m_GroundHeight ) / m_xOffsetByHeightScale );

        if ( CanChangeLanesDuringJump && ( !m_OnGround || offset < 0f ) )
        {
            // Make sure we go around walls in the jump lane
            float bottom = height + m_LaneChangeWallCheckCastYOffset + m_LaneChangeWallCheckCastRadius;
            // The wall-check capsule runs upward from knee height and is swept left across a lane
            // width plus 0.5.
            float top = bottom + m_LaneChangeWallCheckCastHeight - m_LaneChangeWallCheckCastRadius;
            Vector3 bottomPoint = new Vector3( 0f, bottom, m_InterpolatedLanePosition.z );
            Vector3 topPoint = new Vector3( 0f, top, m_InterpolatedLanePosition.z );

            RaycastHit[] wallHits = m_CastVisualiser.CapsuleCastAll( jf.axu(375662107), bottomPoint, topPoint, m_LaneChangeWallCheckCastRadius, Vector3.left, m_CurrentControlSettings.m_LaneWidth + 0.5f, WallLayerMask );

            RaycastHit wallHit;
            // When a wall is closer than the shift would move the character, the offset is
            // replaced by the wall's right edge in x.
            if ( GetClosestHit( wallHits, out wallHit, false ) && wallHit.distance + offset <= 0f )
            {
                offset = wallHit.collider.bounds.center.x + wallHit.collider.bounds.size.x * 0.5f;
            }

            return offset;
        }

        return 0f;
    }

    /// <summary>
    /// Adds the distance to both distance totals and the power counter, moves the lane along the
    /// root's forward, and rebuilds the interpolated position with the jump-lane offset. For
    /// example, a counter at 99 plus 3 awards the power score and keeps 2.
    /// </summary>
    void Travel( float distance )
    {
        m_DistanceUnscaled += distance;
        m_Distance += distance;
        m_DistancePowerCounter += distance;

        if ( m_DistancePowerCounter > 100f )
        {
            SingletonMonoBehaviour<ScoreController>.Instance.AddScore( SingletonMonoBehaviour<OutfitPowerManager>.Instance.DistancePower() );
            m_DistancePowerCounter -= 100f;
        }

        m_CurrentLanePosition += m_MiderelTransformRoot.forward * distance;
        m_NextLanePosition.z = m_CurrentLanePosition.z;
        m_InterpolatedLaneOrientation = m_MiderelTransformRoot.rotation;
        m_InterpolatedLanePosition = m_CurrentLanePosition;
        m_InterpolatedLanePosition.x += CalculateLaneXOffset();
    }

    /// <summary>
    /// Any positive base score is also added to the score controller.
    /// </summary>
    protected override int UpdateDistanceScore()
    {
        int score = base.UpdateDistanceScore();
        if ( score > 0 )
        {
            SingletonMonoBehaviour<ScoreController>.Instance.AddScore( score, null );
        }
        return score;
    }

    /// <summary>
    /// Guarded against a double start; UpdatePosition already checks m_Grinding before calling, so
    /// the error branch only logs.
    /// </summary>
    void TryGrind( Collider collider )
    {
        if ( !m_Grinding )
        {
            m_Grinding = true;
            SingletonMonoBehaviour<TrickController>.Instance.StartGrinding();
        }
        else
        {
            UnityEngine.Debug.LogError( jf.axu(375662567), collider.gameObject );
        }
    }

    /// <summary>
    /// endCombo also ends the score combo and resets tricks; calling this while not grinding only
    /// logs an error.
    /// </summary>
    void TryDeGrind( bool endCombo )
    {
        if ( m_Grinding )
        {
            m_Grinding = false;
            SingletonMonoBehaviour<TrickController>.Instance.StopGrinding();

            if ( endCombo )
            {
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo( true );
                SingletonMonoBehaviour<TrickController>.Instance.Reset( false );
            }
        }
        else
        {
            UnityEngine.Debug.LogError( jf.axu(375662535) + endCombo );
        }
    }

    void ClearLastTriggerTag()
    {
        m_LastTriggerTag = string.Empty;
    }

    /// <summary>
    /// Enables the object, enters Running, clears queued animations and resets the face, then fires
    /// NewGame or Respawn. After that it sets trick testing, jump permission, the perk, the
    /// animations, the loop audio and the default camera.
    /// </summary>
    public void StartRunning( bool newGame )
    {
        base.gameObject.SetActive( true );
        SetState( eState.Running, false );
        m_MiderelAnimationManager.ClearQueue();
        SingletonMonoBehaviour<CharacterManager>.Instance.ResetFace();
        DoAction( newGame ? eAction.NewGame : eAction.Respawn );

        CardDefinition card = SingletonMonoBehaviour<CardManager>.Instance.GetCardByName( jf.axu(375662520) );
        SetTrickTesting( card != null && SingletonMonoBehaviour<CardManager>.Instance.IsOwned( card ) );

        tutAllowJump = true;
        // The curve's last key time; the curve must have at least one key.
        m_JumpHoldMaxTime = m_jumpStrength.keys[m_jumpStrength.length - 1].time;

        SingletonMonoBehaviour<PerkController>.Instance.TriggerPerk( typeof( Perk_SpeedOfLight ), null );

        PlayAnimationInstant( jf.axu(375661251), true );
        PlayAnimationQueued( PlayerAnimations.Cycle, true );

        StartGrindAudio( m_SkatingPattern );
        SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375765347), false );
    }

    public void StartRunningCameraChange()
    {
        SetCameraBehaviour( m_CameraBehaviour, false );
    }

    public void StartRampMode()
    {
        SetState( eState.JumpAnimation, false );
    }

    public void EndRampMode()
    {
        SetState( eState.Running, false );
    }

    /// <summary>
    /// Returns false with no side effects when the state is unchanged and not forced; otherwise it
    /// runs the exit handler, then the enter handler.
    /// </summary>
    bool SetState( eState state, bool force )
    {
        if ( m_MiderelState != state || force )
        {
            OnStateExit( m_MiderelState );
            m_MiderelState = state;
            OnStateEnter( state );
            return true;
        }

        return false;
    }

    void OnStateEnter( eState state )
    {
        switch ( state )
        {
            // Stopping zeroes speed, pauses pickups, stops the audio, clears input and turns
            // swipes off; entering Running turns swipes back on.
            case eState.Stopped:
                m_CurrentVelocity = 0f;
                PickupManager.Instance.PausePickups( true, false );
                StopGrindAudio();
                ClearControlStates();
                SingletonMonoBehaviour<SwipeInterpreter>.Instance.SwipeActive = false;
                break;

            case eState.Running:
                SingletonMonoBehaviour<SwipeInterpreter>.Instance.SwipeActive = true;
                break;

            // Damaged ends the combo, any grind, the audio and IK, switches to the ragdoll and
            // shakes the camera, then fires the Damaged action.
            case eState.Damaged:
                ClearControlStates();
                SingletonMonoBehaviour<GameController>.Instance.SetCameraBehaviour( jf.axu(375662475), true );
                m_AudioGamOver_Obstacle.PlayClip();
                SingletonMonoBehaviour<ScoreController>.Instance.EndCombo( true );
                SpeedParticles( false );
                StopGrindAudio();

                if ( m_Grinding )
                {
                    TryDeGrind( true );
                }

                m_Ragdoll.EnableRagdoll( true );
                SingletonMonoBehaviour<PlayerIKManager>.Instance.TurnOffIK( true );
                m_BobShadow.SetActive( false );
                m_MiderelAnimationManager.StopAllAnimations();
                m_MiderelAnimationManager.ClearQueue();
                SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.PerformShake();
                DoAction( eAction.Damaged );
                break;

            case eState.Animation:
                m_AnimationTime = 0f;
                m_AnimationDistance = 0f;
                break;

            // Entering a jump animation with a trick active resets that trick, enables air tricks
            // and makes sure the cycle animation is playing or queued.
            case eState.JumpAnimation:
                if ( SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null )
                {
                    SingletonMonoBehaviour<TrickController>.Instance.Reset( false );
                    SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = true;

                    if ( !IsAnimationQueued( PlayerAnimations.Cycle, true ) )
                    {
                        PlayAnimation( PlayerAnimations.Cycle );
                    }
                }
                break;

            case eState.RunSuccessful:
                SpeedParticles( false );

                if ( m_JumpHeld )
                {
                    ResetJumpCharge( false );
                }
                break;
        }
    }

    void OnStateExit( eState state )
    {
    }

    /// <summary>
    /// Returns the second context entry, or null when there are fewer than two.
    /// </summary>
    string GetContextArgument( ResourceMan.Context context )
    {
        if ( context.count >= 2 )
        {
            return context[1];
        }

        return null;
    }

    /// <summary>
    /// Jumps only from Running, and only with ground contact, grace time or force; otherwise it
    /// returns false with no side effects. It ends any grind, starts the jump for whichever arc is
    /// active, decides whether the jump lane can be entered and fires the matching action.
    /// </summary>
    public bool SetJumping( float velocity, bool playAnimation = true, bool force = false, bool blend = true )
    {
        if ( m_MiderelState == eState.Running && ( m_OnGround || m_JumpGraceTimer > 0f || force ) )
        {
            SingletonMonoBehaviour<TrickController>.Instance.OnPlayerJump();

            if ( playAnimation )
            {
                m_MiderelAnimationManager.PlayAnimation( AnimationName( PlayerAnimations.EndlessJumpAscend ), false, true, blend );
            }

            if ( m_Grinding )
            {
                TryDeGrind( false );
            }

            SetDescending( false, false );

            // Never below 1; for example, 50 over a 40 minimum gives 1.25, and 30 gives 1.
            float jumpScale = Mathf.Max( 1f, velocity / m_minJumpVelocity );

            if ( m_NewJumpEnabled )
            {
                GetJumpHandler().BeginJump( m_LocalOffset.y, jumpScale );
            }
            else
            {
                m_JumpVelocity = velocity;
            }

            // Already being in the jump lane means landing there is allowed; otherwise the
            // predicted arc decides.
            if ( Mathf.Approximately( m_InterpolatedLanePosition.x, -m_CurrentControlSettings.m_LaneWidth ) )
            {
                CanChangeLanesDuringJump = true;
            }
            else
            {
                List<Vector3> jumpPositions;
                float maxHeight;

                if ( m_NewJumpEnabled )
                {
                    JumpHandlerData jumpData = GetJumpHandler().DataBase;
                    jumpPositions = jumpData.CalculateJumpPositions( m_JumpCurveSampleTimestep, CurrentVelocity, m_MiderelTransform.position.y, m_MiderelTransform.position.y, jumpScale, out maxHeight );
                }
                else
                {
                    jumpPositions = CalculateApproxLocalJumpPositions( m_JumpCurveSampleTimestep, CurrentVelocity, m_JumpVelocity, m_MiderelTransform.position.y, false, out maxHeight );
                }

                // The last sample's z is the predicted length of the jump.
                float jumpLength = jumpPositions[jumpPositions.Count - 1].z;

                // Look for grind rails in the jump lane along the jump
                Vector3 jumpLanePosition = new Vector3( -( m_CurrentControlSettings.m_LaneWidth * 1.2f ), 0f, m_MiderelTransform.position.z );
                // A box in the jump lane, 1.2 lane widths to the left, spanning the arc's height
                // and length, is swept a tiny distance, and a grind-tagged hit inside it permits
                // the lane change. For example, a lane width of 2 puts the box at x -2.4 with a
                // half-width of 0.5.
                Vector3 boxOffset = new Vector3( 0f, maxHeight * 0.5f, jumpLength * 0.5f * m_MiderelTransform.forward.z );

                CanChangeLanesDuringJump = false;

                RaycastHit[] laneHits = m_CastVisualiser.BoxCastAll( jf.axu(375662470), jumpLanePosition + boxOffset, new Vector3( m_CurrentControlSettings.m_LaneWidth * 0.25f, maxHeight * 0.5f, jumpLength * 0.5f ), m_MiderelTransform.forward, Quaternion.identity, 0.001f );

                for ( int i = 0; i < laneHits.Length; i++ )
                {
                    if ( Tags.HasTagGrind( laneHits[i].collider ) )
                    {
                        CanChangeLanesDuringJump = true;
                        break;
                    }
                }
            }

            m_JumpStartMatrix = m_FloorTransform.localToWorldMatrix;
            m_JumpScale = jumpScale;

            // With any-time air tricks a Jump action fires and air tricks turn on. Otherwise a
            // normal jump fires Jump, and a jump made with air tricks or a fly-off ramp active
            // fires FlyOffRamp.
            if ( SingletonMonoBehaviour<TrickController>.Instance.AnyTimeAirTricks )
            {
                DoAction( eAction.Jump );
                SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = true;
            }
            else if ( !SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled && !SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp )
            {
                DoAction( eAction.Jump );
            }
            else
            {
                DoAction( eAction.FlyOffRamp );
            }

            m_OnGround = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works like SetJumping but without force: it shows the effect, holds the jump state just
    /// above rest and records the start height that the ride curve is added to.
    /// </summary>
    public bool SetWallJumping( float velocity )
    {
        if ( m_MiderelState == eState.Running && ( m_OnGround || m_JumpGraceTimer > 0f ) )
        {
            m_WallGrindEffect.SetActive( true );
            SetDescending( false, false );

            if ( m_NewJumpEnabled )
            {
                GetJumpHandler().Reset();
            }
            else
            {
                m_JumpVelocity = m_GravityScale + 1f;
            }

            m_WallGrindStartHeight = m_LocalOffset.y;

            if ( !SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled && !SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp )
            {
                DoAction( eAction.WallGrind );
            }

            m_OnGround = false;
            return true;
        }

        return false;
    }

    void SetCameraBehaviour( string behaviour, bool blend )
    {
        m_GameController.SetCameraBehaviour( behaviour, blend );
    }

    /// <summary>
    /// Logs when no respawn point is set, then plays the sound and moves to the stored point.
    /// </summary>
    public void Respawn()
    {
        if ( !HasRespawnPoint() )
        {
            MoonBugHelper.LogError( jf.axu(375662432) );
        }

        m_RespawnSound.Play();
        RespawnAt( m_RespawnPoint );
    }

    /// <summary>
    /// Resets score, tricks and effects, fires Bail, enables the ragdoll with false and resets any
    /// quarter-pipe jump.
    /// </summary>
    public void Death()
    {
        ClearControlStates();
        SingletonMonoBehaviour<ScoreController>.Instance.EndCombo( true );
        SingletonMonoBehaviour<ScoreController>.Instance.Reset( false, true );
        SingletonMonoBehaviour<TrickController>.Instance.Reset( false );
        m_PlayerEffectsMgr.EndBoardMultiplier();
        SpeedParticles( false );
        DoAction( eAction.Bail );
        m_Ragdoll.EnableRagdoll( false );
        SingletonMonoBehaviour<QuarterPipeController>.Instance.ResetJump();
    }

    /// <summary>
    /// Order: clear speed and the wall ride, stop effects, enter Stopped, end any grind with its
    /// combo, end all effects and teleport to the origin.
    /// </summary>
    public void EndGame()
    {
        m_CurrentVelocity = 0f;
        m_WallGrindAvailable = false;
        m_WallGrindActive = false;
        m_WallGrindEffect.SetActive( false );
        SpeedParticles( false );
        m_SkateboardEffect.Stop();
        SetState( eState.Stopped, false );

        if ( m_Grinding )
        {
            TryDeGrind( true );
        }

        m_PlayerEffectsMgr.EndAllEffects( true );
        SetPosition( Vector3.zero );
    }

    /// <summary>
    /// Freezes speed and enters RunSuccessful so UpdatePosition turns the character, then plays the
    /// celebration and schedules a method by name after the celebration's length.
    /// </summary>
    internal void CompleteRun()
    {
        m_CurrentVelocity = 0f;
        m_TargetVelocity = 0f;
        SetState( eState.RunSuccessful, false );
        SetCameraBehaviour( jf.axu(375662337), true );
        m_PlayerEffectsMgr.EndBoardMultiplier();
        m_JumpHoldTime = 0f;
        SingletonMonoBehaviour<TrickController>.Instance.EndActiveTrick();

        m_MiderelAnimationManager.PlayAnimation( jf.axu(375662358), false, false, false );
        AnimationState celebration = m_MiderelAnimationManager.GetAnimationState( jf.axu(375662358) );
        Invoke( jf.axu(375661810), celebration.length );
    }

    /// <summary>
    /// Called by name through Invoke; fires CelebrationComplete for action listeners.
    /// </summary>
    private void CelebrationComplete()
    {
        DoAction( eAction.CelebrationComplete );
    }

    /// <summary>
    /// Ignored while Damaged or Stopped; the layer picks the handler. On the obstacle layer,
    /// grind-tagged colliders and one other tag do not count as hits.
    /// </summary>
    public void OnTriggerEnterInternal( Collider collider )
    {
        if ( m_MiderelState != eState.Damaged && m_MiderelState != eState.Stopped )
        {
            switch ( collider.gameObject.layer )
            {
                case ObstacleLayer:
                    if ( !collider.CompareTag( jf.axu(375661784) ) && !Tags.HasTagGrind( collider ) )
                    {
                        HitObstacleTrigger( collider );
                    }
                    break;

                case TriggerLayer:
                    OnTrackTrigger( collider );
                    break;

                case RespawnLayer:
                    SetRespawnFromTrigger( collider );
                    break;
            }
        }
    }

    void HitObstacleTrigger( Collider collider )
    {
        // Obstacles are ignored while the particle fill-screen timer is still running.
        if ( m_MiderelState != eState.Damaged && m_ParticleFillScreenTime <= 0.0001f )
        {
            ObstacleHit( collider.tag, collider, false );
        }
    }

    /// <summary>
    /// Casts straight down at only the hit collider, from m_FloorCastHeight above the character.
    /// Returns true when the surface lies in the lower third of that span; for example, a height of
    /// 1.8 needs a hit distance above 1.188.
    /// </summary>
    bool IsHitFromAbove( RaycastHit hit )
    {
        Vector3 origin = hit.point;
        origin.y = m_MiderelTransform.position.y + m_FloorCastHeight;

        RaycastHit downHit;
        return m_CastVisualiser.Raycast( jf.axu(375661757), hit.collider, new Ray( origin, Vector3.down ), out downHit, m_FloorCastHeight ) && downHit.distance > m_FloorCastHeight * 0.66f;
    }

    /// <summary>
    /// Decides from the tag and the lane whether the hit can damage. It may bounce in the jump
    /// lane, show a panel or notify the collider, then defers, ignores or applies the damage,
    /// logging metrics when applied.
    /// </summary>
    public void ObstacleHit( string tag, Collider collider, bool force = false )
    {
        bool broadcastHit = false;
        bool showPanel = false;
        m_ObstacleHitPossible = false;

        // Being left of centre, or in the middle of a lane change, counts as being in the jump
        // lane.
        bool inJumpLane = m_InterpolatedLanePosition.x < -0.01f || CanChangeLanesDuringJump;

        // This tag ends the combo and makes the hit damaging whatever the lane.
        if ( tag == jf.axu(375661375) )
        {
            SingletonMonoBehaviour<ScoreController>.Instance.EndCombo( true );
            m_ObstacleHitPossible = true;
        }
        else if ( tag == jf.axu(375661328) || tag == jf.axu(375661784) )
        {
            // These two tags bounce in the jump lane and damage elsewhere, without a panel or
            // notification.
            if ( inJumpLane )
                HitObstacleAndBounceIfPossible( true );
            else
                m_ObstacleHitPossible = true;
        }
        else if ( tag == jf.axu(375661723) || tag == jf.axu(375661667) )
        {
        }
        else if ( tag == jf.axu(375661640) )
        {
            // This tag bounces in the jump lane; elsewhere it damages, notifies the collider and
            // shows a panel.
            if ( inJumpLane )
            {
                HitObstacleAndBounceIfPossible( true );
            }
            else
            {
                m_ObstacleHitPossible = true;
                broadcastHit = true;
                showPanel = true;
            }
        }
        else
        {
            // Unlisted tags only show the panel and notify when collisions are bypassed; otherwise
            // they bounce or damage depending on the lane.
            if ( m_BypassCollisions )
            {
                broadcastHit = true;
                showPanel = true;
            }
            else if ( inJumpLane )
            {
                HitObstacleAndBounceIfPossible( true );
            }
            else
            {
                m_ObstacleHitPossible = true;
            }
        }

        if ( showPanel )
        {
            SingletonMonoBehaviour<UI>.Instance.DisplayPanel( jf.axu(375661660), true );
        }

        if ( broadcastHit && collider != null )
        {
            collider.BroadcastMessage( jf.axu(375661608), collider, SendMessageOptions.DontRequireReceiver );
        }

        if ( m_BypassCollisions )
        {
            m_ObstacleHitPossible = false;
        }

        // No damage is applied when the hit is not possible, while wall riding, or during a
        // quarter-pipe jump unless forced.
        if ( !m_ObstacleHitPossible || m_WallGrindActive || ( SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress && !force ) )
        {
            return;
        }

        // Handle the hit once the fall resolves
        if ( !force && Descending )
        {
            // A hit while descending is stored and retried from UpdatePosition instead of being
            // applied now.
            m_PendingObstacle = collider;
            m_ObstacleHitPossible = false;
            return;
        }

        m_PendingObstacle = null;
        m_DamageCollider = collider;

        TrackObjectCollision trackObject = null;
        string deathName = null;

        // The metric death name comes from the collider meta data first, then from the track
        // object; if neither has one, an error is logged and the tag is reported instead.
        if ( collider != null )
        {
            ColliderMeta.FindFirstColliderMetaData( collider, out m_HitColliderMeta );
            trackObject = collider.GetComponentInParent<TrackObjectCollision>();

            if ( m_HitColliderMeta != null && !string.IsNullOrEmpty( m_HitColliderMeta.metricDeathName ) )
            {
                deathName = m_HitColliderMeta.metricDeathName;
            }
            else if ( trackObject != null && !string.IsNullOrEmpty( trackObject.metricDeathName ) )
            {
                deathName = trackObject.metricDeathName;
            }

            if ( deathName == null )
            {
                string message = string.Format( jf.axu(375661629), trackObject != null ? trackObject.name : collider.name );
                MoonBugHelper.LogError( message, trackObject != null ? trackObject.gameObject : collider.gameObject );
            }
        }

        Dictionary<string, string> parameters = new Dictionary<string, string>();

        if ( deathName != null )
        {
            parameters.Add( jf.axu(375662069), deathName );
        }
        else
        {
            parameters.Add( jf.axu(375662047), tag );
        }

        // Requires an active PlayLevelState to supply the level name and objective set.
        PlayLevelState.Args levelArgs = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<PlayLevelState>().StateArguments;
        parameters.Add( jf.axu(375739305), levelArgs.Level.name );
        parameters.Add( jf.axu(375661997), levelArgs.ObjectiveSetIndex.ToString() );
        parameters.Add( jf.axu(375661962), CurrentVelocity.ToString() );

        TrackMetrics.AddTrackData( parameters, m_MiderelTransform.position, CurrentVelocity, SingletonMonoBehaviour<GameController>.Instance.TrackController.TrackBuilder );
        MetricsManager.LogEventWithParameters( jf.axu(375661957), parameters );

        SetState( eState.Damaged, false );
    }

    /// <summary>
    /// When descending, ends any jump-lane change. Bypassed collisions return first, and bounce is
    /// not read.
    /// </summary>
    public void HitObstacleAndBounceIfPossible( bool bounce = true )
    {
        if ( m_BypassCollisions )
        {
            return;
        }

        if ( Descending )
        {
            CanChangeLanesDuringJump = false;
        }
    }

    public void CancelLaneChange()
    {
        CanChangeLanesDuringJump = false;
    }

    /// <summary>
    /// Sets the fill-screen timer, freezes time, shows the recovery panel and schedules a method by
    /// name after 2 s.
    /// </summary>
    public void StartMiderelRecovery()
    {
        m_ParticleFillScreenTime = m_HideParticleFillScreenTime;
        Time.timeScale = 0f;
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel( jf.axu(375661968), true );
        Invoke( jf.axu(375661926), 2f );
    }

    public void CancelMiderelRecorvery()
    {
        CancelInvoke( jf.axu(375661926) );
    }

    private void EndMiderelRecovery()
    {
        SingletonMonoBehaviour<UI>.Instance.DisplayPanel( jf.axu(375661968), false );
    }

    /// <summary>
    /// Leaving a fly-off ramp without air tricks stops the ramp and turns air tricks on. Leaving a
    /// wall-ride zone makes wall rides unavailable and ends an active one as completed.
    /// </summary>
    void OnTrackTriggerExit( Collider collider )
    {
        string tag = collider.tag;

        if ( tag == jf.axu(375661896) )
        {
            if ( SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp && !SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled )
            {
                SingletonMonoBehaviour<TrickController>.Instance.StopFlyoffRamp();
                SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = true;
            }
        }
        else if ( tag == jf.axu(375661904) )
        {
            m_WallGrindAvailable = false;

            if ( m_WallGrindActive )
            {
                EndWallRide( true );
            }
        }
    }

    /// <summary>
    /// Needs AirTrickSettings on the collider. Being on a ramp already does nothing, and falling
    /// into a ramp with air tricks on is a crash.
    /// </summary>
    void TryStartFlyoffRamp( Collider collider )
    {
        AirTrickSettings settings = collider.GetComponent<AirTrickSettings>();
        if ( settings != null )
        {
            if ( SingletonMonoBehaviour<TrickController>.Instance.OnFlyoffRamp )
            {
                return;
            }

            if ( SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled && Descending )
            {
                ObstacleHit( jf.axu(375661328), collider, true );
                return;
            }

            SingletonMonoBehaviour<TrickController>.Instance.StartFlyoffRamp( collider );
        }
    }

    /// <summary>
    /// Dispatches on the collider's tag. Tags not handled below notify both the collider and
    /// m_OnTriggerEnterCallback, while tutorial triggers notify the collider only.
    /// </summary>
    void OnTrackTrigger( Collider collider )
    {
        bool notifyCollider = false;
        bool notifyCallback = false;
        string tag = collider.tag;

        if ( tag == jf.axu(375661883) )
        {
            SetState( eState.Running, false );
        }
        else if ( tag == jf.axu(375661825) )
        {
            SingletonMonoBehaviour<ScoreController>.Instance.AddScore( SingletonMonoBehaviour<OutfitPowerManager>.Instance.DuckJumpPower() );
        }
        else if ( tag == jf.axu(375663341) )
        {
            // The tutorial key is the collider name with one substring removed.
            SingletonMonoBehaviour<TutorialPanelController>.Instance.TutorialDisplay( collider.name.Replace( jf.axu(375663116), string.Empty ), true );
            notifyCollider = true;
        }
        else if ( tag == jf.axu(375663348) )
        {
            collider.gameObject.GetComponent<RenderTransition>().TriggerTransition();
        }
        else if ( tag == jf.axu(375663313) )
        {
            PickupManager.Instance.ClearPickups();
        }
        else if ( tag == jf.axu(375709022) )
        {
            MetricTriggerTrackView.SendMetrics( collider.gameObject );
        }
        else if ( tag == jf.axu(375661904) )
        {
            // Wall-ride zones enable wall grinding only while trick testing, and they supply the
            // ride settings from a parent.
            if ( IsTrickTesting() )
            {
                m_WallGrindAvailable = true;
                CurrentWallRide = collider.GetComponentInParent<WallRideSettings>();
            }
        }
        else if ( tag == jf.axu(375663293) )
        {
            // Entering a quarter pipe while airborne is a crash. On the ground it starts only in
            // the matching direction mode and when no quarter-pipe jump is running; the next
            // branch does the same for the opposite direction.
            if ( !m_OnGround )
            {
                ObstacleHit( jf.axu(375661375), collider, true );
            }
            else if ( SingletonMonoBehaviour<GameController>.Instance.ForwardsMode && !SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress )
            {
                SingletonMonoBehaviour<QuarterPipeController>.Instance.StartQuarterPipe( collider, false );
                SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = true;
            }
        }
        else if ( tag == jf.axu(375663260) )
        {
            if ( !m_OnGround )
            {
                ObstacleHit( jf.axu(375661375), collider, true );
            }
            else if ( !SingletonMonoBehaviour<GameController>.Instance.ForwardsMode && !SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress )
            {
                SingletonMonoBehaviour<QuarterPipeController>.Instance.StartQuarterPipe( collider, false );
                SingletonMonoBehaviour<TrickController>.Instance.AirTricksEnabled = true;
            }
        }
        else if ( tag == jf.axu(375661896) )
        {
            TryStartFlyoffRamp( collider );
        }
        else if ( tag == jf.axu(375663230) )
        {
            MoonBugHelper.Log( jf.axu(375663134), collider.gameObject );

            // The new handler is simply reset; the old arc records the current velocity and the
            // collider, which Update uses to track progress across the piece.
            if ( m_NewJumpEnabled )
            {
                GetJumpHandler().Reset();
            }
            else
            {
                m_JumpPieceVelocity = m_JumpVelocity;
                m_JumpPieceCollider = collider;
            }
        }
        else if ( tag == jf.axu(375663192) )
        {
            MoonBugHelper.Log( jf.axu(375663569), collider.gameObject );

            // Only a Running character is damaged by this trigger.
            if ( m_MiderelState == eState.Running )
            {
                SetState( eState.Damaged, false );
            }
        }
        else if ( tag == jf.axu(375663142) )
        {
            // Jumps at full jump force without any charge.
            SetJumping( m_CurrentControlSettings.m_JumpForce, true, false, true );
        }
        else
        {
            notifyCollider = true;
            notifyCallback = true;
        }

        // SendMessage here uses Unity's default of requiring a receiver, unlike the exit message.
        if ( notifyCollider && collider )
        {
            collider.SendMessage( jf.axu(375661608), collider );
        }

        if ( notifyCallback && collider && m_OnTriggerEnterCallback != null )
        {
            m_OnTriggerEnterCallback( collider );
        }
    }

    /// <summary>
    /// Skipped during a quarter-pipe jump. It writes into the existing respawn point, so
    /// SetRespawnPoint must have created one first.
    /// </summary>
    void SetRespawnFromTrigger( Collider collider )
    {
        if ( !SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress )
        {
            if ( collider != null )
            {
                RespawnTriggerTrackView respawnView = collider.GetComponent<RespawnTriggerTrackView>();
                m_RespawnPoint.Position = respawnView.GetRespawnPoint();
                m_RespawnPoint.ForwardsMode = SingletonMonoBehaviour<GameController>.Instance.ForwardsMode;
            }
            else
            {
                MoonBugHelper.LogError( jf.axu(375663524), collider.gameObject );
            }
        }
    }

    /// <summary>
    /// After this, HasRespawnPoint is false until SetRespawnPoint runs again.
    /// </summary>
    public void ClearRespawnPoint()
    {
        m_RespawnPoint = null;
    }

    bool HasRespawnPoint()
    {
        return m_RespawnPoint != null;
    }

    public void SetRespawnPoint( Vector3 position, bool forwardsMode )
    {
        RespawnPoint respawnPoint = new RespawnPoint();
        respawnPoint.Position = position;
        respawnPoint.ForwardsMode = forwardsMode;
        m_RespawnPoint = respawnPoint;
    }

    /// <summary>
    /// The direction mode is set first, so SetPosition picks the matching orientation.
    /// </summary>
    void RespawnAt( RespawnPoint respawnPoint )
    {
        SingletonMonoBehaviour<GameController>.Instance.SetForwardsMode( respawnPoint.ForwardsMode, true, false );
        SetPosition( respawnPoint.Position );
    }

    #endregion

    #region Animations

    /// <summary>
    /// The name is prefixed by AnimationName before the query, and the current animation counts as
    /// queued.
    /// </summary>
    public bool IsAnimationQueued( string animationName, bool includeCurrent = true )
    {
        return m_MiderelAnimationManager.IsAnimInQueue( AnimationName( animationName ), true );
    }

    /// <summary>
    /// Every animation helper below prefixes the name with the current AnimationPrefix, so the same
    /// call plays different clips under different prefixes.
    /// </summary>
    public void PlayAnimation( string animationName )
    {
        m_MiderelAnimationManager.PlayAnimation( AnimationName( animationName ), false, true, true );
    }

    public void PlayAnimationInstant( string animationName, bool blend = true )
    {
        m_MiderelAnimationManager.PlayAnimationInstant( AnimationName( animationName ), blend );
    }

    /// <summary>
    /// Blending picks a cross-fade queue; otherwise a plain queue is used.
    /// </summary>
    public void PlayAnimationQueued( string animationName, bool blend = true )
    {
        m_MiderelAnimationManager.PlayAnimation( blend ? AnimationManager.ePLayType.CrossFadeQueue : AnimationManager.ePLayType.Queue, AnimationName( animationName ) );
    }

    public AnimationState GetAnimationState( string animationName )
    {
        return m_MiderelAnimationManager.GetAnimationState( AnimationName( animationName ) );
    }

    public bool IsAnimationPlaying( string animationName )
    {
        return m_MiderelAnimationManager.IsPlaying( AnimationName( animationName ) );
    }

    public bool IsAnimationOfTypePlaying( string animationName )
    {
        return m_MiderelAnimationManager.IsPlayingTypeOf( AnimationName( animationName ) );
    }

    /// <summary>
    /// Returns the clip length, or 0 when the prefixed name has no state.
    /// </summary>
    public float AnimationTime( string animationName )
    {
        string fullName = AnimationName( animationName );
        if ( m_MiderelAnimationManager.m_Animation[fullName] != null )
        {
            return m_MiderelAnimationManager.m_Animation[fullName].length;
        }

        return 0f;
    }

    /// <summary>
    /// Combines the prefix enum's name and the given name through a format string, so renaming
    /// eAnimationPrefix members changes the clip names that are looked up.
    /// </summary>
    public string AnimationName( string animationName )
    {
        return string.Format( jf.axu(375759357), AnimationPrefix.ToString(), animationName );
    }

    #endregion

    #region Pickups

    /// <summary>
    /// Keeps m_SpeedParticlesEnabled in step with the emitter.
    /// </summary>
    public void SpeedParticles( bool enable )
    {
        if ( enable )
        {
            m_SpeedEmitter.Play();
            m_SpeedParticlesEnabled = true;
        }
        else
        {
            m_SpeedParticlesEnabled = false;
            m_SpeedEmitter.Stop();
        }
    }

    /// <summary>
    /// Only Sparks and TimeExtend need collected to be true; a letter pickup runs either way, and
    /// other pickup types are ignored.
    /// </summary>
    public void CollectPickup( ePickups pickup, bool collected )
    {
        switch ( pickup )
        {
            case ePickups.Sparks:
                if ( collected )
                {
                    AddSpark();
                }
                break;

            case ePickups.LetterPickup:
                OnLetterPickup();
                break;

            case ePickups.TimeExtend:
                if ( collected )
                {
                    // The extension is the current upgrade level's value; with no active
                    // PlayLevelState, an error is logged instead.
                    FFPickupData pickupData = PickupManager.Instance.GetPickup( ePickups.TimeExtend );
                    FFPickupDefinitionUpgradeBase upgrade = pickupData.DataReference.GetCurrentUpgradeLevel();
                    PlayLevelState playLevelState = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<PlayLevelState>();

                    if ( playLevelState )
                    {
                        playLevelState.ExtendTime( upgrade.m_Value );
                    }
                    else
                    {
                        MoonBugHelper.LogError( jf.axu(375663510) );
                    }
                }
                break;
        }
    }

    void AddSpark()
    {
        SingletonMonoBehaviour<UI>.Instance.m_Sparks++;
    }

    void OnLetterPickup()
    {
    }

    #endregion

    #region Sound Management

    /// <summary>
    /// Stops and forgets both the source and the clip; does nothing when no loop is playing.
    /// </summary>
    void StopGrindAudio()
    {
        if ( m_GrindAudio != null )
        {
            m_GrindAudio.Stop();
            m_GrindAudio = null;
            m_GrindAudioClip = null;
        }
    }

    /// <summary>
    /// Any previous loop is stopped first, so only one loop source is kept.
    /// </summary>
    void StartGrindAudio( AudioPoolClip clip )
    {
        StopGrindAudio();

        m_GrindAudioClip = clip;
        m_GrindAudio = clip.PlayClip();
    }

    /// <summary>
    /// Does nothing until a surface is known; if no clip matches the pattern and surface, that is
    /// logged.
    /// </summary>
    void StartGrindAudio( string patternName )
    {
        if ( m_CurrentSurface != null )
        {
            var clip = GetSurfaceClip( patternName, m_CurrentSurface );

            if ( clip != null )
            {
                StartGrindAudio( clip );
            }
            else
            {
                MoonBugHelper.LogError( string.Format( jf.axu(375663398), patternName, ( m_CurrentSurface == null ) ? jf.axu(375758853) : ( m_CurrentSurface.name ) ) );
            }
        }
    }

    /// <summary>
    /// Ignored while locked or for a null surface. The loop restarts when the surface changes or
    /// when forced, with the pattern matching the current prefix.
    /// </summary>
    public void ChangeAudioSurface( PhysicMaterial surface, bool wereOnTheFloor = false )
    {
        if ( m_SurfaceMaterialLocked || surface == null )
            return;

        if ( surface != m_CurrentSurface || wereOnTheFloor )
        {
            m_CurrentSurface = surface;

            if ( AnimationPrefix == eAnimationPrefix.Grind )
            {
                StartGrindAudio( m_GrindingPattern );
            }
            else
            {
                StartGrindAudio( m_SkatingPattern );
            }
        }
    }

    public void SetSurfaceMaterialLock( bool locked )
    {
        m_SurfaceMaterialLocked = locked;
    }

    /// <summary>
    /// A null material falls back to the current surface. The group name is the pattern formatted
    /// with the current surface's name, and a random clip from that pool group is returned, or
    /// null.
    /// </summary>
    AudioPoolClip GetSurfaceClip( string patternName, PhysicMaterial physMat )
    {
        if ( physMat == null )
        {
            physMat = m_CurrentSurface;
        }

        if ( physMat != null )
        {
            string groupName = string.Format( patternName, m_CurrentSurface.name );

            AudioPoolRandomClip audioPoolClip = SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.GetClip( jf.axu(375662842), groupName );

            if ( audioPoolClip != null )
            {
                return audioPoolClip.GetClip();
            }
        }

        return null;
    }

    // This callback is linked to the character script and called when animations occur
    public void AudioActionCallback( eAction type )
    {
        // Jump plays the jump and wheel-spin sounds only on the board. Land plays the surface
        // landing sound on the board or a rail and restarts the matching loop.
        switch ( type )
        {
            case eAction.Jump:
            
            if ( AnimationPrefix != eAnimationPrefix.Board )
            {
                break;
            }

            m_CurrentControlSettings.m_AudioJump.PlayClip();
            m_WheelSpinAudio.Play();
            break;

            case eAction.Land:

            if ( AnimationPrefix != eAnimationPrefix.Grind && AnimationPrefix != eAnimationPrefix.Board )
            {
                break;
            }

            var landSound = GetSurfaceClip( m_LandingPattern, m_CurrentSurface );

            if ( landSound != null )
            {
                landSound.PlayClip();
            }

            StartGrindAudio( AnimationPrefix == eAnimationPrefix.Grind ? m_GrindingPattern : m_SkatingPattern );

            break;
        }
    }

    /// <summary>
    /// Starts the wall-ride clip as the loop, replacing any skating or grinding loop.
    /// </summary>
    public void TriggerWallRideAudio()
    {
        StartGrindAudio( m_AudioSkateboardWallRide );
    }

    #endregion

    #region Gizmos

    /// <summary>
    /// Draws lines between consecutive samples of the predicted arc, closed at the ground. It uses
    /// the current Gizmos matrix, so it must run inside a gizmo drawing callback.
    /// </summary>
    public void DrawJumpCurveGizmo( float avgSpeed, float jumpVelocity, float timeStepValue )
    {
        float maxHeight;
        List<Vector3> vPosition = CalculateApproxLocalJumpPositions( timeStepValue, avgSpeed, jumpVelocity, true, out maxHeight );

        for ( int i = 1; i < vPosition.Count; i++ )
        {
            Gizmos.DrawLine( vPosition[i - 1], vPosition[i] );
        }
    }

    #endregion

    /// <summary>
    /// Nothing happens when no listener is attached.
    /// </summary>
    public void DoAction( eAction message )
    {
        if ( m_ActionCallback != null )
        {
            m_ActionCallback( message );
        }
    }

    #region Collisions

    /// <summary>
    /// Calls to this method are dropped unless ALLOW_COLLISION_LOGS is defined.
    /// </summary>
    [Conditional( "ALLOW_COLLISION_LOGS" )]
    public void DebugLogCollision( string eventName, UnityEngine.Object colliderObj = null )
    {
        // Only a GameObject argument gets an object description; other objects are logged without
        // one.
        GameObject collider = colliderObj as GameObject;

        string colInfo = string.Empty;
        if ( collider )
        {
            colInfo = DescribeObject( collider );
        }

        MoonBugHelper.Log( string.Format( jf.axu(375662793), new object[] { Time.frameCount, eventName, colInfo, DescribeState() }), colliderObj );
    }

    /// <summary>
    /// Produces one formatted line per hit, with the index, distance, point, normal, collider name
    /// and path.
    /// </summary>
    string DescribeHits( ref RaycastHit[] hit )
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for ( int i = 0; i < hit.Length; i++ )
        {
            var raycastHit = hit[i];
            builder.AppendFormat( jf.axu(375662774), new object[] { i, raycastHit.distance, raycastHit.point, raycastHit.normal, raycastHit.collider.name, Generic.GameObjectPath( raycastHit.collider.gameObject ) } );
        }

        return builder.ToString();
    }

    /// <summary>
    /// Uses the GameController layer enum's name for the layer, with the raw number as a fallback.
    /// </summary>
    string DescribeObject( GameObject rayHitObject )
    {
        string layer;

        try
        {
            layer = ( ( GameController.GameLayers ) rayHitObject.layer ).ToString();
        }
        catch ( InvalidCastException )
        {
            //Its not a named layer on this game
            layer = rayHitObject.layer.ToString();
        }

        string description = string.Format( jf.axu(375662684), new object[] { rayHitObject.name, layer, rayHitObject.tag, rayHitObject.GetHashCode().ToString(), Generic.GameObjectPath( rayHitObject ) } );

        return description;
    }

    /// <summary>
    /// Packs the current state, prefix and grounded flag into one string.
    /// </summary>
    string DescribeState()
    {
        string description = string.Format( jf.axu(375662608), new object[] { m_MiderelState, AnimationPrefix, base.OnGround } );

        return description;
    }

    #endregion

    #region Floor Casting

    /// <summary>
    /// Reads the truck results written by the most recent Running UpdatePosition.
    /// </summary>
    public bool FloorcastHasHitSomething()
    {
        return m_Truck0.WasHit || m_Truck1.WasHit;
    }

    /// <summary>
    /// Null when neither truck hit; otherwise one or two colliders, with truck 0 first.
    /// </summary>
    public Collider[] GetFloorcastHitColliders()
    {
        Collider[] colliders = null;

        if ( !m_Truck0.WasHit && !m_Truck1.WasHit )
        {
            return null;
        }
        else if ( m_Truck0.WasHit && m_Truck1.WasHit )
        {
            colliders = new Collider[2];
            colliders[0] = m_Truck0.HitInfo.collider;
            colliders[1] = m_Truck1.HitInfo.collider;
        }
        else if ( m_Truck0.WasHit && !m_Truck1.WasHit )
        {
            colliders = new Collider[1];
            colliders[0] = m_Truck0.HitInfo.collider;
        }
        else if ( m_Truck1.WasHit && !m_Truck0.WasHit )
        {
            colliders = new Collider[1];
            colliders[0] = m_Truck1.HitInfo.collider;
        }

        return colliders;
    }

    /// <summary>
    /// Same shape as the collider list, but with the full hits.
    /// </summary>
    public RaycastHit[] GetFloorcastHitRaycasts()
    {
        RaycastHit[] hits = null;

        if ( !m_Truck0.WasHit && !m_Truck1.WasHit )
        {
            return null;
        }
        else if ( m_Truck0.WasHit && m_Truck1.WasHit )
        {
            hits = new RaycastHit[2];
            hits[0] = m_Truck0.HitInfo;
            hits[1] = m_Truck1.HitInfo;
        }
        else if ( m_Truck0.WasHit && !m_Truck1.WasHit )
        {
            hits = new RaycastHit[1];
            hits[0] = m_Truck0.HitInfo;
        }
        else if ( m_Truck1.WasHit && !m_Truck0.WasHit )
        {
            hits = new RaycastHit[1];
            hits[0] = m_Truck1.HitInfo;
        }

        return hits;
    }

    /// <summary>
    /// When both trucks hit, returns their midpoint. With one hit, the point is extended by half
    /// the truck distance along the board pitch, forward from truck 0 or backward from truck 1; for
    /// example, 0.4 at 0 degrees adds 0.4 in z. No hit gives the zero vector.
    /// </summary>
    public Vector3 GetFloorcastCenterPos()
    {
        if ( m_Truck0.WasHit && m_Truck1.WasHit )
        {
            return m_Truck0.HitInfo.point + ( m_Truck1.HitInfo.point - m_Truck0.HitInfo.point ) * 0.5f;
        }
        else if ( m_Truck0.WasHit && !m_Truck1.WasHit )
        {
            Vector3 trucksDif = m_Truck0.Transform.position - m_Truck1.Transform.position;
            float truckDist = trucksDif.magnitude;
            truckDist *= 0.5f;
            float vz = Mathf.Cos( Mathf.Deg2Rad * -m_SkateboardAngleController.CalculatedAngleLocal ) * truckDist;
            float vy = Mathf.Sin( Mathf.Deg2Rad * -m_SkateboardAngleController.CalculatedAngleLocal ) * truckDist;
            return new Vector3( m_Truck0.HitInfo.point.x,
                m_Truck0.HitInfo.point.y + vy,
                m_Truck0.HitInfo.point.z + vz );
        }
        else if ( m_Truck1.WasHit && !m_Truck0.WasHit )
        {
            Vector3 trucksDif = m_Truck0.Transform.position - m_Truck1.Transform.position;
            float truckDist = trucksDif.magnitude;
            truckDist *= 0.5f;
            float vz = Mathf.Cos( Mathf.Deg2Rad * -m_SkateboardAngleController.CalculatedAngleLocal ) * truckDist;
            float vy = Mathf.Sin( Mathf.Deg2Rad * -m_SkateboardAngleController.CalculatedAngleLocal ) * truckDist;
            return new Vector3( m_Truck1.HitInfo.point.x,
                m_Truck1.HitInfo.point.y - vy,
                m_Truck1.HitInfo.point.z - vz );
        }
        return Vector3.zero;
    }

    #endregion
    
    /// <summary>
    /// Moves the particle holder under the rig root only once, zeroing its local position.
    /// </summary>
    void AttachToRig( Transform t )
    {
        if ( t.parent != m_MiderelRigTransformRoot )
        {
            t.parent = m_MiderelRigTransformRoot;
            t.localPosition = Vector3.zero;
        }
    }

    #region Speed

    /// <summary>
    /// Boosts the players speed to overspeed
    /// </summary>
    /// <param name="duration">Time in seconds the speed boost should last</param>
    public void BoostSpeed( float duration, bool doBoost = false )
    {
        // doBoost also sets the speed straight to the overspeed value; without it, UpdateVelocity
        // accelerates there.
        m_OverspeedTime = duration;
        if ( doBoost )
            m_CurrentVelocity = m_OverspeedVelocity;
    }

    #endregion

    public void RunValidation()
    {
    }

    /// <summary>
    /// A reference type, so null means there is no respawn point.
    /// </summary>
    private sealed class RespawnPoint
    {
        public Vector3 Position;
        public bool ForwardsMode;
    }

    #region Delegates

    public delegate void ActionCallback( eAction message );

    /// <summary>
    /// Type of m_OnAnimationComplete, which runs once when a track animation ends.
    /// </summary>
    public delegate void BasicCallback();

    /// <summary>
    /// Perfect kicker ramp delegate
    /// </summary>
    public delegate void PerfectKickerRamp();

    public delegate void TriggerCallback( Collider collider );

    #endregion

    #region Enums

    public enum eState
    {
        Stopped,// Used when the game has just started and the level has been loaded/ Game has just finished and is waiting on a scoreboard/earn/etc.
        Running,// Currently running while game is in session
        Damaged,// Used when we have hit an obstacle and wish to display ragdoll
        Animation,// Used when miderel is playing a non specific animation (track based)
        JumpAnimation,// Used when miderel is playing an animation that requires the skateboard be upright
        RunSuccessful,// Used to turn Miderel around at the end of the endless race & pause speed and distance.
    }

    /// <summary>
    /// Passed to every ActionCallback listener through DoAction; the audio handler reacts only to
    /// Jump and Land.
    /// </summary>
    public enum eAction
    {
        None,
        NewGame,
        Jump,
        Land,
        Damaged,
        Bail,
        Respawn,
        FlyOffRamp,
        WallGrind,
        CelebrationComplete,
        SpeedUp,
    }

    public enum eAnimationPrefix
    {
        Board = 0,
        Grind = 1,
        Outfits = 2,
        UI = 3
    }

    #endregion

    #region Inner Class

    /// <summary>
    /// Inspector entry: a transform and the path of its new parent under the character root.
    /// </summary>
    [System.Serializable]
    public class ReparentEntry
    {
        public Transform transform;
        public string newTarget;

        /// <summary>
        /// Finds newTarget under the root and reparents on success; when it is not found, returns
        /// false and leaves the transform where it was.
        /// </summary>
        public bool AttemptReparent( Transform root )
        {
            Transform finalTarget = root.Find( newTarget );
            if ( finalTarget != null )
            {
                transform.parent = finalTarget;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The two points that tell us how level miderel is to the ground
    /// </summary>
    [System.Serializable]
    public class Truck
    {
        /// <summary>
        /// The truck's position is the origin of its floor sphere cast and of the pitch
        /// calculations.
        /// </summary>
        public Transform Transform;

        public float RayHitAngle { get; set; }

        /// <summary>
        /// Written on each Running frame from FindHighestFloorHit; HitInfo is refreshed only when
        /// WasHit is true.
        /// </summary>
        public bool WasHit { get; set; }

        public RaycastHit HitInfo { get; set; }
    }

    #endregion
}
