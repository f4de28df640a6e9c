using System.Collections.Generic;
using BrivaRo.PickupManager;
using PickupLimits;
using PlayerEffects;
using RootMotion.FinalIK;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The player side: input, the player with its character, tricks, score, perks, pickups, the
    /// character manager with the boot character's outfit bundles, the camera rig and the effects.
    /// Roots "SwipeInterpreter", "Player" (with "PlayerCollision"), "PickupManager",
    /// "ScoreController", "CameraRig" and "EffectsManager"; data under Resources/Player.
    /// </summary>
    public partial class SceneBuilder
    {
        /// <summary>The player's own layer: none of the layers the player casts against (10, 11, 14, 17).</summary>
        private const int kPlayerLayer = 9;

        /// <summary>The character prefab's name, its asset name in the outfit bundle names.</summary>
        private const string kPlayerCharacter = "Miderel";

        public PlayerController Player { get; private set; }
        public TrickController Tricks { get; private set; }
        public ScoreController Score { get; private set; }
        public SignatureTrickController SignatureTricks { get; private set; }
        public CharacterManager_Valteria Characters { get; private set; }
        public CameraController Cameras { get; private set; }
        public PickupManager Pickups { get; private set; }

        /// <summary>The score widgets (total, combo and trick labels): the HUD's to place.</summary>
        public GameObject PlayerScoreDisplay { get; private set; }

        /// <summary>
        /// The order of the steps matters. Clips come first because the character and animation
        /// manager prefabs copy m_PlayerClips. Player is assigned before the character and trick
        /// builders, which read it. Quarter pipes come before tricks, which look the
        /// QuarterPipeController up. Cameras come before effects, which take the main camera.
        /// </summary>
        partial void BuildPlayer()
        {
            Root("SwipeInterpreter").AddComponent<SwipeInterpreter>();
            PlayerClips();

            GameObject player = Root("Player");
            Player = PlayerBuildController(player);
            Characters = PlayerBuildCharacters(player);
            PlayerBuildQuarterPipes(player);
            Tricks = PlayerBuildTricks(player);
            player.AddComponent<PerkController>();
            player.AddComponent<KudosManager>();
            PlayerBuildIK(player);
            PlayerPickups();

            Score = PlayerBuildScore();
            PlayerBuildCameras();
            PlayerBuildEffects();
        }

        /// <summary>The player's figures for the state command: state, place, speed, distance, trick, zones.</summary>
        public string PlayerDescribeState()
        {
            // Before BuildPlayer has set Player, the state command gets an empty string.
            if (Player == null)
            {
                return "";
            }
            TrickController.TrickDef trick = Tricks.ActiveTrick;
            // This reads a private list by reflection. If the field is renamed, GetField returns
            // null and this line throws.
            List<string> zones = (List<string>)typeof(TrackLevelZoneDetector).GetField("m_WorkingList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Player.ZoneDetector);
            return "player " + Player.MiderelState + " at " + Player.m_MiderelTransform.position + (Player.OnGround ? " on the ground" : " in the air")
                + ", speed " + Player.CurrentVelocity.ToString("0.0") + ", distance " + Player.DistanceUnscaled.ToString("0")
                + ", sparks " + UI.Instance.m_Sparks + (trick != null ? ", trick " + trick.CardDefinition.name : "") + (zones.Count > 0 ? ", zone " + string.Join(", ", zones) : "")
                + ", camera " + (Cameras.CurrentBehaviour != null ? Cameras.CurrentBehaviour.name : "none") + "\n";
        }

        // ---- the player ----

        /// <summary>
        /// The player stays at the origin; its root MiderelRoot moves along the track, carrying
        /// Miderel (the character's parent); the mid point, the collision body and the floor
        /// (shadow) follow it. The character and its animation manager are the character
        /// manager's to add.
        /// </summary>
        private PlayerController PlayerBuildController(GameObject player)
        {
            PlayerController controller = player.AddComponent<PlayerController>();
            player.AddComponent<RagdollController>();

            GameObject root = Child(player, "MiderelRoot");
            GameObject miderel = Child(root, "Miderel");
            GameObject midPoint = Child(player, "MidPoint");
            // The mid point sits one unit above the player's origin.
            midPoint.transform.localPosition = Vector3.up;
            // The player's body for the triggers (zones, pickups) is a root of its own: the ragdoll
            // takes every rigidbody under the player for a bone.
            GameObject collision = Root("PlayerCollision");
            collision.AddComponent<CapsuleCollider>();
            collision.AddComponent<Rigidbody>();
            collision.AddComponent<TrackLevelZoneDetector>();
            // Layer 9 is outside the layers the player casts against, so its own casts never hit
            // this capsule.
            collision.layer = kPlayerLayer;
            CapsuleCollider capsule = collision.GetComponent<CapsuleCollider>();
            // The center at 0.9 with a height of 1.8 puts the bottom at the origin and the top at
            // 1.8. The radius of 0.3 stays under half the height.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.height = 1.8f;
            capsule.radius = 0.3f;
            // Kinematic, so the body moves only with its transform and never falls or is pushed.
            // The rigidbody is what lets the triggers register this collider.
            collision.GetComponent<Rigidbody>().isKinematic = true;
            GameObject floor = Child(player, "Floor");
            // The shadow is under the floor, so it follows the floor.
            GameObject shadow = Child(floor, "BobShadow", typeof(MeshFilter), typeof(MeshRenderer));

            GameObject board = Child(root, "SkateboardAngle");
            SkateboardAngleController angle = board.AddComponent<SkateboardAngleController>();
            angle.Skateboard = Child(board, "Skateboard").transform;
            angle.PhysicsVis = player.GetComponent<PhysicsVisualisation.PhysicsCastVisualiser>();
            // Truck 0 is the back truck: the board's pitch is taken from it toward the front.
            PlayerController.Truck back = PlayerTruck(board, "TruckBack", -0.4f);
            // The trucks sit 0.1 above the board, at z -0.4 and 0.4, which is 0.8 apart.
            PlayerController.Truck front = PlayerTruck(board, "TruckFront", 0.4f);
            // The board angle controller's trucks share the transforms of the player controller's
            // trucks, so both read the same two points.
            SkateboardAngleController.Truck angleBack = new SkateboardAngleController.Truck();
            angleBack.Transform = back.Transform;
            SkateboardAngleController.Truck angleFront = new SkateboardAngleController.Truck();
            angleFront.Transform = front.Transform;
            Set(angle, "m_Truck0", angleBack);
            Set(angle, "m_Truck1", angleFront);
            Set(angle, "m_Transform", board.transform);

            controller.m_MiderelTransformRoot = root.transform;
            controller.m_MiderelTransform = miderel.transform;
            controller.m_MiderelCollisionTransform = collision.transform;
            controller.m_FloorTransform = floor.transform;
            controller.m_MiderelMidPoint = midPoint.transform;
            controller.m_SkateboardAngleController = angle;
            controller.m_BobShadow = shadow;
            controller.m_CutsceneMysteryBox = Child(root, "CutsceneMysteryBox");
            // The mystery box stays hidden until a cutscene turns it on.
            controller.m_CutsceneMysteryBox.SetActive(false);
            controller.m_RootAnimation = root.AddComponent<Animation>();
            controller.m_SkateboardEffect = PlayerParticles(root, "SkateboardEffect");
            controller.m_SpeedEmitter = PlayerParticles(root, "SpeedEmitter");
            controller.m_PowerCrouch = PlayerParticles(Child(root, "PowerCrouchRoot"), "PowerCrouch");
            controller.m_PowerCrouchPerk = PlayerParticles(Child(root, "PowerCrouchPerkRoot"), "PowerCrouchPerk");
            // Strength rises linearly from 0.5 at 0 to 1 at 0.5, for example 0.75 at 0.25. Past
            // 0.5 the curve holds at 1.
            controller.m_jumpStrength = AnimationCurve.Linear(0f, 0.5f, 0.5f, 1f);
            controller.m_JumpStrengthAnimation = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            controller.m_xOffsetByHeight = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            controller.m_PlayerEffectsMgr = PlayerBuildEffectMgr(player);

            Set(controller, "m_GroundedRotationSpeed", 10f);
            Set(controller, "m_InAirRotationSpeed", 5f);
            Set(controller, "m_ZoneDetector", collision.GetComponent<TrackLevelZoneDetector>());
            Set(controller, "m_SkateboardMaterial", new Material(Shader.Find("Standard")));
            Set(controller, "m_SkateboardGlowColour", Color.cyan);
            Set(controller, "m_SkateboardGlowCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(controller, "m_Truck0", back);
            Set(controller, "m_Truck1", front);
            Set(controller, "m_AboutToLandDistance", 1.5f);
            // An empty array, not null: nothing is reparented when the character is created.
            Set(controller, "m_ReparentOnCharacterCreated", new PlayerController.ReparentEntry[0]);
            // Two settings: max 10 gives min 5 and jump force 60, and max 12 gives min 6 and jump
            // force 64.
            Set(controller, "m_ControlSettings", new GameControlSettings[] { PlayerControlSettings(10f, 60f), PlayerControlSettings(12f, 64f) });
            Set(controller, "m_NewJumpEnabled", true);
            Set(controller, "m_NewJumpDatas", new JumpHandlerData[] { Resources.Load<JumpHandlerData>("Player/MaxJumpHandlerData") });
            // Index 0 is the only entry in m_NewJumpDatas above.
            Set(controller, "m_NewJumpHandlerIndex", 0);
            return controller;
        }

        private static PlayerController.Truck PlayerTruck(GameObject board, string name, float z)
        {
            PlayerController.Truck truck = new PlayerController.Truck();
            truck.Transform = Child(board, name).transform;
            truck.Transform.localPosition = new Vector3(0f, 0.1f, z);
            return truck;
        }

        private static GameControlSettings PlayerControlSettings(float maxVelocity, float jumpForce)
        {
            GameControlSettings settings = new GameControlSettings();
            // The minimum velocity is always half the maximum, for example 10 gives 5.
            settings.m_MinVelocity = maxVelocity * 0.5f;
            settings.m_MaxVelocity = maxVelocity;
            settings.m_JumpForce = jumpForce;
            settings.m_DistancePerPoint = 1f;
            settings.m_AudioJump = PlayerSound("Jump", 0.6f);
            return settings;
        }

        /// <summary>A sound of the placeholder clips Audio/Clips/[name].</summary>
        private static AudioPoolClip PlayerSound(string clip, float volume)
        {
            AudioPoolClip sound = new AudioPoolClip();
            sound.m_Clip = Resources.Load<AudioClip>("Audio/Clips/" + clip);
            sound.m_Volume = volume;
            return sound;
        }

        private static ParticleSystem PlayerParticles(GameObject parent, string name)
        {
            ParticleSystem particles = Child(parent, name).AddComponent<ParticleSystem>();
            // The particles are stopped at creation, so they play only when the controller starts
            // them.
            particles.Stop();
            return particles;
        }

        /// <summary>
        /// The player effects: pooled particle prefabs the effect data names, each shown at an
        /// anchor of the character.
        /// </summary>
        private PlayerEffectMgr PlayerBuildEffectMgr(GameObject player)
        {
            GameObject go = Child(player, "PlayerEffectMgr");
            PrefabPool pool = go.AddComponent<PrefabPool>();
            PlayerEffectMgr effects = go.AddComponent<PlayerEffectMgr>();
            List<PrefabPool.PrefabEntry> entries = new List<PrefabPool.PrefabEntry>();
            // Each prefab is registered as Player/Effects/FX_[name], with two pooled instances.
            foreach (string name in new string[] { "HitGround", "HitGrind", "JumpCharge", "BoardGlow" })
            {
                GameObject prefab = new GameObject("FX_" + name);
                prefab.AddComponent<ParticleSystem>();
                Engine.MarkPrefab(prefab);
                Resources.Register("Player/Effects/FX_" + name, prefab);
                PrefabPool.PrefabEntry entry = new PrefabPool.PrefabEntry();
                entry.Prefab = prefab;
                entry.poolInstances = 2;
                entries.Add(entry);
            }
            Set(pool, "m_PrefabEntries", entries.ToArray());
            Set(effects, "m_PrefabPool", pool);
            Set(effects, "m_HitGroundHeavyMinHeight", 2f);
            Set(effects, "m_HitGroundLight", PlayerEffect("HitGroundLight"));
            Set(effects, "m_HitGroundHeavy", PlayerEffect("HitGroundHeavy"));
            Set(effects, "m_HitGrindLight", PlayerEffect("HitGrindLight"));
            Set(effects, "m_HitGrindHeavy", PlayerEffect("HitGrindHeavy"));
            Set(effects, "m_JumpCharge", PlayerEffect("JumpCharge"));
            // The perk charge reuses the plain charge data.
            Set(effects, "m_JumpChargePerk", PlayerEffect("JumpCharge"));
            PlayerEffectMgr.BoardMultuplier low = new PlayerEffectMgr.BoardMultuplier();
            // The board glow thresholds rise: from level 2 the low glow, from level 4 the high
            // glow.
            low.MinLevel = 2;
            low.Effect = PlayerEffect("BoardGlow");
            PlayerEffectMgr.BoardMultuplier high = new PlayerEffectMgr.BoardMultuplier();
            high.MinLevel = 4;
            high.Effect = PlayerEffect("BoardGlowHigh");
            Set(effects, "m_BoardMultiplierEffects", new PlayerEffectMgr.BoardMultuplier[] { low, high });
            return effects;
        }

        private static PlayerEffectData PlayerEffect(string name)
        {
            return Resources.Load<PlayerEffectData>("Player/Effects/" + name);
        }

        private void PlayerBuildIK(GameObject player)
        {
            PlayerIKManager ik = player.AddComponent<PlayerIKManager>();
            // These names must match the children PlayerCharacterPrefab makes: Board_IK under the
            // board, Hips_IK and the two IK_Blend feet under Hips.
            Set(ik, "m_BoardTF", "Board_IK");
            Set(ik, "m_HipsTF", "Hips_IK");
            Set(ik, "m_IK_Blend_LeftFoot", "IK_Blend_LeftFoot");
            Set(ik, "m_IK_Blend_RightFoot", "IK_Blend_RightFoot");
        }

        /// <summary>
        /// The quarter-pipe controller: the two jump clips it blends and the curves of its ramp,
        /// with the debug ramp state; the ramp triggers carry their own states.
        /// </summary>
        private void PlayerBuildQuarterPipes(GameObject player)
        {
            QuarterPipeController pipes = player.AddComponent<QuarterPipeController>();
            // PlayerClip returns the clip PlayerClips already made under this name, so the
            // controller and the prefabs share one instance.
            Set(pipes, "m_JumpTransfer", PlayerClip("QP_JumpTransfer", 1.2f));
            Set(pipes, "m_JumpReverse", PlayerClip("QP_JumpReverse", 1.2f));
            Set(pipes, "m_JumpTypeAnimBlend", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(pipes, "m_JumpEntryExitBlend", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            // The entry blend falls from 1 to 0 while the exit blend rises from 0 to 1.
            Set(pipes, "m_EntryAnimBlend", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            Set(pipes, "m_ExitAnimsBlend", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(pipes, "m_AudioTriggerTime", 0.3f);
            Set(pipes, "m_AirEnabledNormalizedWindow", new Vector2(0.25f, 0.76f));
            Set(pipes, "m_RampAnimJumpHeightCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            Set(pipes, "m_SteppedTransferHeightCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            // This is the stepped transfer height curve run backwards, from 1 to 0.
            Set(pipes, "m_RevSteppedTransferHeightCurve", AnimationCurve.EaseInOut(0f, 1f, 1f, 0f));
            Set(pipes, "m_SteppedTranferSpeedCurve", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            Set(pipes, "m_DebugQuarterPipeState", Resources.Load<QuarterPipeState>("Player/QuarterPipeUpDown"));
            Set(pipes, "m_ExtensionHeight", 2f);
            Set(pipes, "m_RampAnimMinSpeed", 5f);
            Set(pipes, "m_NormalizedCutOff", 0.9f);
            Set(pipes, "m_BaseVelocityMatch", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            Set(pipes, "m_SpeedBoostDuration", 1f);
        }

        // ---- tricks ----

        /// <summary>
        /// The trick controller with its grind particles (under the player root), the default grind
        /// and manual cards; the loadout comes from the card loadout controller, the balance bar
        /// from the HUD.
        /// </summary>
        private TrickController PlayerBuildTricks(GameObject player)
        {
            TrickController tricks = player.AddComponent<TrickController>();
            // This reads Player, which BuildPlayer assigns before calling here.
            GameObject particlesRoot = Child(Player.m_MiderelTransformRoot.gameObject, "GrindParticlesRoot");
            GameObject grind = Child(particlesRoot, "GrindParticles");
            grind.AddComponent<ParticleSystem>();
            // The grind particles stay inactive until a grind turns them on.
            grind.SetActive(false);

            Set(tricks, "m_Player", Player);
            // This is null unless PlayerBuildQuarterPipes ran first.
            Set(tricks, "m_QuaterPipeController", player.GetComponent<QuarterPipeController>());
            Set(tricks, "m_Ragdoll", player.GetComponent<RagdollController>());
            Set(tricks, "m_GrindWindow", 0.25f);
            Set(tricks, "m_ManualWindow", 0.3f);
            // This bone name comes from the same jf.axu id as the board child in
            // PlayerCharacterPrefab. Both must change together, or the trick controller won't find
            // the board.
            Set(tricks, "m_SkateboardBoneName", jf.axu(375668621));
            Set(tricks, "m_ManualBailForce", 5f);
            Set(tricks, "m_AirTrickBlending", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(tricks, "m_BalanceWeight", 1f);
            Set(tricks, "m_GrindParticlesRoot", particlesRoot.transform);
            Set(tricks, "m_BasicGrindParticles", grind);
            TrickController.TrickGroup normal = new TrickController.TrickGroup();
            Set(normal, "m_GrindTierParticles", PlayerTierParticles(particlesRoot, "GrindTierParticles"));
            Set(normal, "m_AirTierParticles", PlayerTierParticles(particlesRoot, "AirTierParticles"));
            Set(tricks, "m_NormalTrickGroup", normal);
            Set(tricks, "m_DefaultGrindCard", Resources.Load<TrickCardDefinition>("Data/Cards/Trick_5050"));
            Set(tricks, "m_DefaultManualCard", Resources.Load<TrickCardDefinition>("Player/Tricks/Trick_DefaultManual"));
            Set(tricks, "m_DefaultManualReverseCard", Resources.Load<TrickCardDefinition>("Player/Tricks/Trick_DefaultManualReverse"));
            return tricks;
        }

        private static GameObject PlayerTierParticles(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<ParticleSystem>();
            go.SetActive(false);
            return go;
        }

        // ---- score ----

        /// <summary>
        /// The score controller with the signature trick controller and the fancy score display;
        /// the widgets sit under PlayerScoreDisplay for the HUD to place.
        /// </summary>
        private ScoreController PlayerBuildScore()
        {
            GameObject go = Root("ScoreController");
            ScoreController score = go.AddComponent<ScoreController>();
            SignatureTricks = go.AddComponent<SignatureTrickController>();
            Set(SignatureTricks, "m_ManagerData", Resources.Load<SignatureTrickManagerData>("Player/SignatureTrickManagerData"));

            PlayerScoreDisplay = Child(go, "ScoreDisplay");
            UILabel total = Child(PlayerScoreDisplay, "TotalScore").AddComponent<UILabel>();
            // The pop scales from 1 to 1.2. It starts disabled so it runs only when it is started.
            TweenScale pop = total.gameObject.AddComponent<TweenScale>();
            pop.from = Vector3.one;
            pop.to = Vector3.one * 1.2f;
            pop.tweenGroup = 0;
            pop.enabled = false;

            GameObject display = Child(PlayerScoreDisplay, "FancyScoreDisplay");
            FancyScoreDisplay fancy = display.AddComponent<FancyScoreDisplay>();
            GameObject toggle = Child(display, "Toggle");
            GameObject inProgress = Child(toggle, "InProgress");
            GameObject labelRoot = Child(toggle, "TrickLabels");
            UILabel template = Child(labelRoot, "TrickLabelTemplate").AddComponent<UILabel>();
            template.gameObject.AddComponent<TweenScale>().enabled = false;
            // The template stays inactive so it never shows up itself.
            template.gameObject.SetActive(false);
            GameObject slinger = Child(display, "ScoreSlinger");
            ScoreSlinger slingerComponent = slinger.AddComponent<ScoreSlinger>();
            TweenPosition sling = UITween<TweenPosition>(slinger, 5, 0.5f);
            sling.to = new Vector3(0f, 200f, 0f);
            Set(slingerComponent, "m_SlingTweens", new UITweener[] { sling });
            Set(slingerComponent, "m_label", slinger.AddComponent<UILabel>());
            UILabel multiplier = Child(inProgress, "ComboMultiplier").AddComponent<UILabel>();
            TweenScale ping = UITween<TweenScale>(multiplier.gameObject, 0, 0.2f);
            ping.from = Vector3.one * 1.3f;
            Set(fancy, "m_ToggleObject", toggle);
            Set(fancy, "m_InProgressGroup", inProgress);
            Set(fancy, "m_ScoreLabel", Child(inProgress, "ComboScore").AddComponent<UILabel>());
            Set(fancy, "m_MultiplierLabel", multiplier);
            Set(fancy, "m_MultiplierSprite", Child(inProgress, "ComboMultiplierSprite").AddComponent<UISprite>());
            // The styles are listed in rising multiplier order: 1, 3, 5.
            Set(fancy, "m_multiplierStyles", new FancyScoreDisplay.MultiplierStyle[] { PlayerMultiplierStyle(1, Color.white), PlayerMultiplierStyle(3, Color.yellow), PlayerMultiplierStyle(5, Color.red) });
            // The thresholds rise: 0 for Coin1 and 1000 for Coin2.
            Set(fancy, "m_FinalizeAudio", new FancyScoreDisplay.PointsAudio[] { PlayerPointsAudio(0, "Coin1"), PlayerPointsAudio(1000, "Coin2") });
            Set(fancy, "m_ScoreSlingerTemplate", slingerComponent);
            Set(fancy, "m_PostComboDisplayDelay", 0.5f);
            Set(fancy, "m_LabelPoolSize", 4);
            Set(fancy, "m_SlideDistance", 30f);
            Set(fancy, "m_ScaleStep", 0.1f);
            Set(fancy, "m_AlphaStep", 0.25f);
            Set(fancy, "m_Speed", 100f);
            Set(fancy, "m_LabelRoot", labelRoot.transform);
            Set(fancy, "m_Template", template);
            // Group 0 is the same number the multiplier ping tween was made with.
            Set(fancy, "m_TweenController", UITweenGroups(display, 0, "MultiPing"));

            Set(score, "m_SignatureController", SignatureTricks);
            Set(score, "m_TrickDisplay", fancy);
            Set(score, "m_TotalScoreLabel", total);
            Set(score, "m_TweenGroupController", PlayerScoreDisplay.AddComponent<TweenGroupController>());
            // The repeat multiplier falls linearly from 1 on the first use to 0.2 at 5 repeats,
            // for example 0.6 at 2.5. This matches m_RepeatTrickMax.
            Set(score, "m_RepeatTrickFalloff", AnimationCurve.Linear(0f, 1f, 5f, 0.2f));
            Set(score, "m_RepeatTrickMax", 5);
            Set(score, "m_SpecialPerThousand", 1f);
            Set(score, "m_SpecialDecayDelay", 2f);
            // The field takes an ObscuredInt, so the explicit cast gives the value that type.
            Set(score, "m_MaxScoreMultiplier", (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)10);
            return score;
        }

        private static FancyScoreDisplay.MultiplierStyle PlayerMultiplierStyle(int multiplier, Color color)
        {
            FancyScoreDisplay.MultiplierStyle style = new FancyScoreDisplay.MultiplierStyle();
            style.multiplier = multiplier;
            style.color = color;
            // The bottom gradient uses the same color, so the label shows no gradient.
            style.bottomGradient = color;
            return style;
        }

        private static FancyScoreDisplay.PointsAudio PlayerPointsAudio(int threshold, string clip)
        {
            FancyScoreDisplay.PointsAudio audio = new FancyScoreDisplay.PointsAudio();
            audio.scoreThreshold = threshold;
            audio.audio = PlayerSound(clip, 0.5f);
            return audio;
        }

        // ---- pickups ----

        /// <summary>
        /// The pickup manager with the definitions named after ePickups, also registered where the
        /// hybrid asset paths of the levels' pickup limits find them; and the pickup limiter. Built
        /// after the player: the manager turns itself off in Start, and the player's Start finds it
        /// through the service locator, which finds enabled components only.
        /// </summary>
        private void PlayerPickups()
        {
            GameObject go = Root("PickupManager");
            Pickups = go.AddComponent<PickupManager>();
            List<FFPickupData> pickups = new List<FFPickupData>();
            foreach (string name in new string[] { "Sparks_PickupDef", "LetterPickup_PickupDef", "TimeExtend_PickupDef" })
            {
                FFPickupDefinition definition = Resources.Load<FFPickupDefinition>("Player/Pickups/" + name);
                // The same definition is also registered under the theme data path, where the
                // levels' pickup limits look it up.
                Resources.Register(HybridAssetMgr.kThemeDataClient + "/Data/Pickups/" + name, definition);
                FFPickupData data = new FFPickupData();
                data.DataReference = definition;
                pickups.Add(data);
            }
            Set(Pickups, "_pickups", pickups.ToArray());
            go.AddComponent<PickupLimiter>();
        }

        // ---- character ----

        /// <summary>
        /// The character manager with its anchor manager, avatar camera and segment materials, and
        /// the character list: one character whose two outfit categories (the store fronts
        /// Character and Skateboard) load from the outfit bundles registered here.
        /// </summary>
        private CharacterManager_Valteria PlayerBuildCharacters(GameObject player)
        {
            GameObject go = Child(player, "CharacterManager");
            go.AddComponent<AnchorMgr>();
            CharacterManager_Valteria characters = go.AddComponent<CharacterManager_Valteria>();

            GameObject avatar = Child(go, "AvatarCamera", typeof(Camera));
            // A disabled camera doesn't render by itself each frame.
            avatar.GetComponent<Camera>().enabled = false;
            characters.m_AvatarCamera = avatar.GetComponent<Camera>();
            characters.m_AvatarMaterial = PlayerMaterial("Avatar");
            // The materials take these names as given, placeholders included. Their order sets the
            // index of each segment.
            string[] segments = { "FullVU", "Eyes", "Mouth", "FaceSkin", "Feet", "Legs", "Outfit_{0}_{1}Climber", "Headgear", "Outfit_{0}_{1}Boardslide", "Hands" };
            Material[] materials = new Material[segments.Length];
            for (int i = 0; i < segments.Length; i++)
            {
                materials[i] = PlayerMaterial(segments[i]);
            }
            characters.m_SegmentMaterial = materials;
            characters.m_AvatarTextures = new Texture[7];
            characters.m_WingsuitTextures = new Texture[7];
            // Each bone path must match the hierarchy PlayerCharacterPrefab builds, for example
            // Root/Hips/Spine/Head/Face and Root/Hips/LeftFoot.
            characters.m_MeshBone = "Root/Mesh";
            characters.m_FaceBone = "Root/Hips/Spine/Head/Face";
            characters.m_HeadBone = "Root/Hips/Spine/Head";
            characters.m_RootBone = "Root";
            characters.m_HipBone = "Root/Hips";
            characters.m_LeftFootBone = "Root/Hips/LeftFoot";
            characters.m_RightFootBone = "Root/Hips/RightFoot";
            characters.m_DefaultFilter = "Default";
            // This reads Player, so the controller must already be built.
            characters.m_Floor = Player.m_FloorTransform;

            GameObject window = Child(go, "CharacterWindowPosition");
            window.transform.localPosition = new Vector3(0f, 0f, 3f);
            CharacterManager.CharacterData data = new CharacterManager.CharacterData();
            // The default character, the name and the asset name are all kPlayerCharacter, and so
            // are the outfit bundle folders.
            data.m_Name = kPlayerCharacter;
            data.m_AssetName = kPlayerCharacter;
            data.m_CharacterBase = PlayerCharacterPrefab();
            data.m_AnimationManager = PlayerAnimationManagerPrefab();
            data.m_OutfitCategories = new CharacterManager.CharacterData.OutfitCategory[]
            {
                PlayerOutfitCategory("Character", "Character_Default", "Climber"),
                PlayerOutfitCategory("Skateboard", "Board_Default", "Boardslide"),
            };
            // The face texture names are set here, before the outfit bundles are registered below,
            // because PlayerOutfitBundle reads them.
            data.m_EyeTextureNames = new string[] { "Eyes_Closed", "Eyes_Open", "Eyes_Wide" };
            data.m_MouthTextureNames = new string[] { "Mouth_Closed", "Mouth_Open" };
            // The textures are built in the same order as their names, so index i of each array
            // refers to the same face.
            data.m_EyeTexture = System.Array.ConvertAll(data.m_EyeTextureNames, PlayerTexture);
            data.m_MouthTexture = System.Array.ConvertAll(data.m_MouthTextureNames, PlayerTexture);
            data.m_DefaultWingsuit = new string[0];
            data.m_UpdatedFace = CharacterManager.eFaceRenderType.Texture;
            data.m_UVRefrence = Child(go, "UVReference");
            data.m_UVRefrence.SetActive(false);
            data.m_HatRender = Child(go, "HatRender");
            data.m_EyesBlinkMin = 0.1f;
            data.m_EyesBlinkMax = 0.2f;
            data.m_EyesOpenMin = 2f;
            data.m_EyesOpenMax = 4f;
            data.m_FoostepThreshold = 0.05f;
            data.m_FootSound = new AudioPoolRandomClip();
            data.m_FootSound.m_Clips = new AudioPoolClip[] { PlayerSound("Land", 0.3f) };
            data.m_MaxTokens = 20;
            data.m_CharacterWindowPosition = window.transform;
            Set(characters, "m_DefaultCharacter", kPlayerCharacter);
            Set(characters, "m_CharacterList", new CharacterManager.CharacterData[] { data });

            foreach (string item in new string[] { "Character_Default", "Character_Second" })
            {
                PlayerOutfitBundle("Character", item, "Climber", data);
            }
            foreach (string item in new string[] { "Board_Default", "Board_Flame" })
            {
                PlayerOutfitBundle("Skateboard", item, "Boardslide", data);
            }

            OutfitPowerManager powers = player.AddComponent<OutfitPowerManager>();
            // Only Character_Second carries a power: PointsDistance with value 5. There are no
            // board powers.
            powers.m_OutfitPowers = new List<OutfitPowerManager.OutfitPower> { PlayerOutfitPower("Character_Second", eOutfitPower.PointsDistance, 5) };
            powers.m_SkateboardPowers = new List<OutfitPowerManager.SkateboardPower>();
            return characters;
        }

        private static Material PlayerMaterial(string name)
        {
            Material material = new Material(Shader.Find("Standard"));
            material.name = name;
            return material;
        }

        private static CharacterManager.CharacterData.OutfitCategory PlayerOutfitCategory(string category, string item, string prefab)
        {
            CharacterManager.CharacterData.OutfitCategory outfit = new CharacterManager.CharacterData.OutfitCategory();
            outfit.m_Category = category;
            outfit.m_Default = item;
            outfit.m_Prefabs = new string[] { prefab };
            return outfit;
        }

        private static OutfitPowerManager.OutfitPower PlayerOutfitPower(string item, eOutfitPower type, int value)
        {
            OutfitPowerManager.OutfitPower power = new OutfitPowerManager.OutfitPower(item);
            power.m_PowerType = type;
            power.m_Value = value;
            return power;
        }

        /// <summary>
        /// The outfit bundle Outfit_Miderel_[category]_[item]: the item's texture and model named
        /// after the prefab, the board's breakable variant, and the face textures.
        /// </summary>
        private static void PlayerOutfitBundle(string category, string item, string prefab, CharacterManager.CharacterData data)
        {
            // For example, Skateboard with Board_Flame gives
            // "AssetBundles/Outfit_Miderel_Skateboard_Board_Flame/".
            string folder = "AssetBundles/Outfit_" + kPlayerCharacter + "_" + category + "_" + item + "/";
            Resources.Register(folder + prefab, PlayerTexture(prefab));
            GameObject model = new GameObject(prefab + "_Model", typeof(MeshFilter), typeof(MeshRenderer));
            model.GetComponent<MeshFilter>().sharedMesh = new Mesh();
            Engine.MarkPrefab(model);
            Resources.Register(folder + prefab + "_Model", model);
            // Only the board prefab gets the breakable deck. Every other outfit gets the skin tint
            // and its own copy of the eye and mouth textures.
            if (prefab == "Boardslide")
            {
                GameObject breakable = new GameObject(prefab + "_Destructable");
                Child(breakable, "Deck", typeof(MeshFilter), typeof(MeshRenderer));
                Engine.MarkPrefab(breakable);
                Resources.Register(folder + prefab + "_Destructable", breakable);
            }
            else
            {
                model.AddComponent<CharacterSkinTint>();
                foreach (string name in data.m_EyeTextureNames)
                {
                    Resources.Register(folder + name, PlayerTexture(name));
                }
                foreach (string name in data.m_MouthTextureNames)
                {
                    Resources.Register(folder + name, PlayerTexture(name));
                }
            }
        }

        private static Texture2D PlayerTexture(string name)
        {
            Texture2D texture = new Texture2D(128, 128);
            texture.name = name;
            return texture;
        }

        /// <summary>
        /// The character: Root/Hips with the spine, head, face and feet bones, the board bones the
        /// player looks up under their hidden names, the anchors the effects attach to, the bone
        /// parents the trick particles attach to, the IK targets and the legacy Animation holding
        /// every clip.
        /// </summary>
        private GameObject PlayerCharacterPrefab()
        {
            GameObject character = new GameObject(kPlayerCharacter);
            Animation animation = character.AddComponent<Animation>();
            // Only clips already in m_PlayerClips go into the prefab's Animation, so PlayerClips
            // must run before this. The quarter-pipe clips asked for after this point are the same
            // ones PlayerClips already made, so none is missing.
            foreach (AnimationClip clip in m_PlayerClips)
            {
                animation.AddClip(clip, clip.name);
            }
            GameObject root = Child(character, "Root");
            Child(root, "Mesh");
            GameObject hips = Child(root, "Hips");
            Child(hips, "Hips_IK").AddComponent<BoneRotation>();
            GameObject spine = Child(hips, "Spine");
            GameObject head = Child(spine, "Head");
            Child(head, "Face").transform.localScale = new Vector3(0.2f, 0.1f, 0.2f);
            Child(hips, "LeftFoot");
            Child(hips, "RightFoot");
            Child(hips, "IK_Blend_LeftFoot");
            Child(hips, "IK_Blend_RightFoot");
            GameObject wheels = Child(character, jf.axu(375668692));
            // This name must match the trick controller's m_SkateboardBoneName, which is built
            // from the same id.
            GameObject board = Child(character, jf.axu(375668621));
            Child(board, "Board_IK").AddComponent<BoneRotation>();
            Child(board, "anchor_Board");
            Child(board, "anchor_GrindTier");
            // This child starts inactive.
            Child(character, jf.axu(375668546)).SetActive(false);
            Child(character, "anchor_Feet");
            Child(head, "anchor_Head");
            Child(hips, "FullBodyBipedIK").AddComponent<FullBodyBipedIK>();
            GameObject parents = Child(hips, "ACC_PARENTS");
            foreach (string bone in new string[] { "GRINDTIER", "AIRTIER", "Board" })
            {
                Child(parents, "BONE#" + bone);
            }
            Engine.MarkPrefab(character);
            return character;
        }

        private GameObject PlayerAnimationManagerPrefab()
        {
            GameObject go = new GameObject("AnimationManager");
            AnimationManager manager = go.AddComponent<AnimationManager>();
            manager.m_AnimationList = new List<AnimationManager.AnimationItem>();
            foreach (AnimationClip clip in m_PlayerClips)
            {
                AnimationManager.AnimationItem item = new AnimationManager.AnimationItem();
                item.m_Name = clip.name;
                item.m_Clip = clip;
                // A name ending in "_in" or "_out" plays once, and every other name loops.
                item.m_Loop = clip.name.EndsWith("_in") || clip.name.EndsWith("_out") ? WrapMode.Once : WrapMode.Loop;
                manager.m_AnimationList.Add(item);
            }
            Engine.MarkPrefab(go);
            return go;
        }

        /// <summary>
        /// This list is shared by every clip user; PlayerClip is the only method that adds to it.
        /// </summary>
        private List<AnimationClip> m_PlayerClips = new List<AnimationClip>();

        /// <summary>
        /// Blank clips with a length: the hidden animation names PlayerController plays, the
        /// formatted name its AnimationName gives (the format string is hidden), the crouch the
        /// trick controller plays by its plain name, the quarter-pipe jumps, and for each trick
        /// of the trick data the names the trick controller asks for.
        /// </summary>
        private void PlayerClips()
        {
            // Each id goes through jf.axu for a clip name, and each clip is 1 second long.
            int[] hidden = { 375759357, 375667825, 375667800, 375661251, 375660797, 375660767, 375660667, 375660613, 375660590, 375662124, 375662358 };
            foreach (int id in hidden)
            {
                PlayerClip(jf.axu(id), 1f);
            }
            PlayerClip(PlayerAnimations.EndlessCrouch, 0.5f);
            PlayerClip("QP_JumpTransfer", 1.2f);
            PlayerClip("QP_JumpReverse", 1.2f);
            // Tricks in both folders get clips. A name that appears in both is made only once,
            // because PlayerClip dedups.
            List<TrickData> tricks = new List<TrickData>(Resources.LoadAll<TrickData>("Data/Tricks"));
            tricks.AddRange(Resources.LoadAll<TrickData>("Player/Tricks"));
            foreach (TrickData trick in tricks)
            {
                // For an AnimName "X" this makes "X", "Miderel#X" and "Miderel#X QP". The loop
                // below adds "Miderel#BoardX", "Miderel#BoardX BALANCE", "Miderel#GrindX" and
                // "Miderel#GrindX BALANCE", because the enum prints its member name.
                PlayerClip(trick.AnimName, 0.8f);
                PlayerClip("Miderel#" + trick.AnimName, 0.8f);
                PlayerClip("Miderel#" + trick.AnimName + " QP", 0.8f);
                foreach (PlayerController.eAnimationPrefix prefix in new PlayerController.eAnimationPrefix[] { PlayerController.eAnimationPrefix.Board, PlayerController.eAnimationPrefix.Grind })
                {
                    PlayerClip("Miderel#" + prefix + trick.AnimName, 0.8f);
                    PlayerClip("Miderel#" + prefix + trick.AnimName + " BALANCE", 0.5f);
                }
            }
        }

        private AnimationClip PlayerClip(string name, float seconds)
        {
            // Clips are deduplicated by name, and the first request fixes the length. A later
            // request for the same name with other seconds gets the existing clip back unchanged.
            AnimationClip clip = m_PlayerClips.Find(c => c.name == name);
            if (clip != null)
            {
                return clip;
            }
            clip = new AnimationClip();
            clip.name = name;
            // The legacy Animation component plays only legacy clips, and both prefabs use that
            // component.
            clip.legacy = true;
            // One flat curve from 0 to the given seconds gives the blank clip its length without
            // moving anything. For example, 0.8 gives a 0.8 second clip whose localPosition.y
            // stays 0.
            clip.SetCurve("", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0f, seconds, 0f));
            // Each clip is also registered as Player/Clips/[name].
            Resources.Register("Player/Clips/" + name, clip);
            m_PlayerClips.Add(clip);
            return clip;
        }

        // ---- cameras ----

        /// <summary>
        /// The camera rig: CameraController with the curved-world controller, the main camera
        /// tagged MainCamera, and the behaviours as children named Cam_[name], the name being the
        /// one the code asks for (hidden names as their jf.axu values).
        /// </summary>
        private void PlayerBuildCameras()
        {
            GameObject rig = Root("CameraRig");
            Cameras = rig.AddComponent<CameraController>();
            MiderelCurvedWorldController curved = rig.AddComponent<MiderelCurvedWorldController>();
            Set(curved, "p_MainCamera", Cameras);

            GameObject main = Child(rig, "MainCamera", typeof(Camera), typeof(AudioListener));
            // The tag is what Camera.main finds.
            main.tag = "MainCamera";
            Camera camera = main.GetComponent<Camera>();
            camera.fieldOfView = 60f;
            Cameras.mainCamera = camera;
            Cameras.mainCameraTransform = main.transform;
            Set(Cameras, "m_MainCamera", main);
            GameObject smooth = Child(rig, "SmoothCamera", typeof(Camera));
            smooth.SetActive(false);
            Set(Cameras, "m_SmoothCamera", smooth);
            Set(Cameras, "m_TransitionCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            string run = jf.axu(375765347);
            // The default behaviour is the first follow camera made below.
            Cameras.defaultBehaviour = run;
            PlayerFollowCamera(rig, run, 3f, 5f);
            PlayerFollowCamera(rig, jf.axu(375668107), 2f, 4f);
            PlayerFollowCamera(rig, jf.axu(375662475), 4f, 7f);
            PlayerFollowCamera(rig, jf.axu(375662337), 2.5f, 4f);
            PlayerFollowCamera(rig, "cameraQuarterPipeBehaviour", 5f, 8f);
            PlayerFollowCamera(rig, "cameraRump", 4f, 6f);
            PlayerFollowCamera(rig, "KickerFlyOff", 4f, 8f);
            PlayerFollowCamera(rig, "camZoomBalance", 2f, 3f);
            PlayerFollowCamera(rig, "camZoomBalanceEnd", 3f, 5f);
            PlayerCamera<CameraBehaviourLevelIntro>(rig, "Cinematic");
        }

        private static T PlayerCamera<T>(GameObject rig, string name) where T : CameraBehaviour
        {
            // Each behaviour sits on its own child named Cam_[name].
            T behaviour = Child(rig, "Cam_" + name).AddComponent<T>();
            // The bend and shake curves are flat zero, so a camera neither bends nor shakes.
            behaviour.XAxisBendCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            behaviour.YAxisBendCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            behaviour.XAxisBendDuration = 1f;
            behaviour.YAxisBendDuration = 1f;
            behaviour.m_Shake = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            return behaviour;
        }

        private static void PlayerFollowCamera(GameObject rig, string name, float height, float distance)
        {
            CameraBehaviourFollow follow = PlayerCamera<CameraBehaviourFollow>(rig, name);
            follow.height = height;
            follow.distance = distance;
            // Every follow camera uses a pitch of 15; only height and distance differ.
            follow.pitch = 15f;
            follow.m_LaneRotationCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            follow.m_LaneDistanceCurve = AnimationCurve.Linear(0f, 0f, 1f, 0f);
            follow.m_FollowPositionType = CameraBehaviourFollow.eFollowPositionType.PlayerAnimRoot;
        }

        // ---- effects ----

        /// <summary>
        /// The zone effects: one state a theme of the track (Base, City), chosen by the track's
        /// theme context.
        /// </summary>
        private void PlayerBuildEffects()
        {
            GameObject go = Root("EffectsManager");
            EffectsManager effects = go.AddComponent<EffectsManager>();
            // This reads Cameras, so PlayerBuildCameras must run first.
            effects.m_MainCamera = Cameras.mainCamera;
            effects.m_SkyCameraRoot = Child(go, "SkyCameraRoot");
            effects.m_GradientTexture = PlayerTexture("FogGradient");
            effects.m_EffectStates = new List<EffectsState> { PlayerEffectsState("Base", new Color(0.6f, 0.75f, 0.9f), 200f), PlayerEffectsState("City", new Color(0.8f, 0.7f, 0.6f), 150f) };
        }

        private static EffectsState PlayerEffectsState(string zone, Color fog, float distance)
        {
            EffectsState state = new EffectsState();
            state.effectName = zone;
            state.renderChange = true;
            state.fogActive = true;
            state.fogColor = fog;
            // Distance 200 gives fog from 50 to 200 and the second fog from 100 to 300. Distance
            // 150 gives 37.5 to 150 and 75 to 225.
            state.fogStart = distance * 0.25f;
            state.fogEnd = distance;
            state.fog2Color = fog;
            state.fog2Start = distance * 0.5f;
            state.fog2End = distance * 1.5f;
            state.skyQuadGradient = new Gradient();
            // The clear color matches the fog, so the background blends into it.
            state.cameraClearColor = fog;
            return state;
        }
    }
}
