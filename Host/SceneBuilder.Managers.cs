using System;
using System.Collections.Generic;
using Competitions;
using FFAchievements;
using FFPooledAudio;
using FFTutorial;
using GameLeaderboards;
using LevelObjectives;
using MessageScreens;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The managers and services the boot reaches that are neither the player's, the track's nor
    /// the UI's: one root "Managers" with a child a manager, each with the references and data it
    /// reads, and the GameController's state data, tutorial manager and server data path.
    /// </summary>
    public partial class SceneBuilder
    {
        public GameObject ManagersRoot { get; private set; }
        public TutorialMgr TutorialManager { get; private set; }

        partial void BuildManagers()
        {
            // Must run before ManagersBuildAudio, which loads the Audio/Music clips registered
            // here.
            ManagersRegisterPlaceholders();
            // Sets the GameController's data before any manager is built. It loads the Click clip,
            // so Placeholders.Register must already have run.
            ManagersSetGame();

            // ManagersRoot is set before use, so it names the same object that every child below
            // hangs from.
            ManagersRoot = Root("Managers");
            GameObject root = ManagersRoot;
            Child(root, "User", typeof(User));

            LocalisationManager localisation = Child(root, "LocalisationManager").AddComponent<LocalisationManager>();
            localisation.m_OnlineUpdates = true;

            Child(root, "HTR2StaticConfig", typeof(HTR2StaticConfig));
            Child(root, "HTR2GlobalConfig", typeof(HTR2GlobalConfig));
            Child(root, "StoreDataCacheMgr", typeof(StoreDataCacheMgr));
            Child(root, "HybridServerAssetsStaticDataMgr", typeof(HybridServerAssetsStaticDataMgr));
            Child(root, "ValteriaStaticCacheMgr", typeof(ValteriaStaticCacheMgr));
            Child(root, "HybridAssetMgr", typeof(HybridAssetMgr));

            ManagersBuildMessages(root);
            ManagersBuildPerformance(root);

            // Built before the card managers are added, so the template paths the card definitions
            // name are already registered.
            ManagersBuildCardTemplates();
            XPManager xp = Child(root, "XPManager").AddComponent<XPManager>();
            Set(xp, "m_XPDataPath", "Data/XPData");

            // Client data is handed over as a loaded asset. The server data is given only as a
            // path, read later by the manager.
            CardManager cards = ManagersAdd<CardManager>(root, "CardManager", "m_DataClient", Resources.Load<CardManagerDataClient>("Data/CardManagerDataClient"));
            Set(cards, "m_DataServerPath", "Data/CardManagerDataServer");
            Child(root, "CardLoadoutController", typeof(CardLoadoutController));
            ManagersAdd<CardPackManager>(root, "CardPackManager", "m_Data", Resources.Load<CardPackManagerData>("Data/CardPackManagerData"));

            CompetitionController competitions = ManagersAdd<CompetitionController>(root, "CompetitionController", "m_DataClient", Resources.Load<CompetitionControllerDataClient>("Data/Competitions/CompetitionControllerDataClient"));
            Set(competitions, "m_DataServerPath", "Data/Competitions/CompetitionControllerDataServer");
            Child(root, "LeaderboardController", typeof(LeaderboardController));
            TicketController tickets = ManagersAdd<TicketController>(root, "TicketController", "m_TicketControllerData", Resources.Load<TicketControllerData>("Data/TicketControllerData"));
            Set(tickets, "m_TicketStoreItemID", 502);
            ManagersAdd<LevelObjectiveMgr>(root, "LevelObjectiveMgr", "m_GlobalData", Resources.Load<GlobalObjectiveData>("Data/GlobalObjectiveData"));

            // Each rarity gets its own colour here; see ManagersBuildRarityColours for the values.
            ManagersBuildRarityColours(root);
            ManagersAdd<TutorialFlagMgr>(root, "TutorialFlagMgr", "m_FlagData", Resources.Load<TutorialFlagData>("Data/TutorialFlagData"));
            ManagersBuildTutorials(root);
            ManagersAdd<ContextualTutorialMgr>(root, "ContextualTutorialMgr", "m_LevelStartTutorials", new List<ContextualTutorialData>
            {
                Resources.Load<ContextualTutorialData>("Data/ContextualTutorials/LevelStartJump"),
                Resources.Load<ContextualTutorialData>("Data/ContextualTutorials/LevelStartAirTrick"),
            });

            ManagersBuildAudio(root);
            Child(root, "MiderelAdverts", typeof(MiderelAdverts));
            FFAchievementManager achievements = ManagersAdd<FFAchievementManager>(root, "FFAchievementManager", "m_AchievementData", new FFAchievementData[]
            {
                Resources.Load<FFAchievementData>("Data/Achievements/ReachLevel5"),
                Resources.Load<FFAchievementData>("Data/Achievements/FTUXComplete"),
                Resources.Load<FFAchievementData>("Data/Achievements/Kickflip10"),
            });
            // The platform leaderboard the results report the run's score to.
            achievements.m_Leaderboards = new FFAchievementManager.FLeaderboard[]
            {
                new FFAchievementManager.FLeaderboard() { m_ID = "leaderboard_endless_score", m_Type = SelnoRelClient.MiderelTrollRace2.LeaderboardOverride.LeaderboardType.EndlessScore },
            };

            // The store is added by type name; see ManagersBuildStore.
            ManagersBuildStore(root);
            Child(root, "MetricsManager", typeof(MetricsManager));
            Child(root, "GameMetrics", typeof(GameMetrics));
            Child(root, "FacebookLoginManager", typeof(FacebookLoginManager));
            Child(root, "PlayerStats", typeof(PlayerStats));
            Child(root, "BulletinManager", typeof(BulletinManager));
            Child(root, "PushSaleMgr", typeof(PushSaleMgr));
            Child(root, "FFTweenManager", typeof(FFTweenManager));
            Child(root, "FFWindowManager", typeof(FFWindowManager));
        }

        /// <summary>
        /// The GameController's data: the state data assets, the server data path under the hybrid
        /// themes, and the back button sound.
        /// </summary>
        private void ManagersSetGame()
        {
            Set(Game, "m_ServerDataPath", "Data/GameControllerServerData");
            // states and files are matched by index and must keep the same length and order. For
            // example, "LevelResults" sets m_StateDataLevelResults from "LevelResultStateData",
            // singular.
            string[] states = { "LoadGame", "FrontEnd", "PlayLevel", "Bail", "PlayLevelIntro", "Pause", "LevelResults", "RunSuccessful", "ServerSync" };
            string[] files = { "LoadGameStateData", "FrontEndStateData", "PlayLevelStateData", "BailStateData", "PlayLevelIntroStateData", "PauseStateData", "LevelResultStateData", "RunSuccessfulStateData", "ServerSyncStateData" };
            for (int i = 0; i < states.Length; i++)
            {
                // Loaded as a plain ScriptableObject, so the field's own type decides whether the
                // asset fits.
                Set(Game, "m_StateData" + states[i], Resources.Load("Data/States/" + files[i], typeof(ScriptableObject)));
            }
            AudioPoolClip back = new AudioPoolClip();
            back.m_Clip = Resources.Load<AudioClip>("Audio/Clips/Click");
            Set(Game, "m_BackButtonSound", back);
        }

        /// <summary>
        /// Music clips; the competitions' levels under the hybrid paths their data names (the
        /// track part's Levels/Level_A and Levels/Level_B); the year class a device reports once.
        /// </summary>
        private void ManagersRegisterPlaceholders()
        {
            foreach (string name in new[] { "MainMenu", "InGame", "Results", "Ambient" })
            {
                // Stereo, 30 seconds at 44100 Hz: 1,323,000 sample frames per clip.
                Resources.Register("Audio/Music/" + name, AudioClip.Create(name, 44100 * 30, 2, 44100, false));
            }
            foreach (string level in new[] { "Level_A", "Level_B" })
            {
                // The same level asset loaded from Levels/ is registered a second time under the
                // hybrid path, so both paths give the one object.
                Resources.Register("ThemeData_Client/Data/Levels/" + level, Resources.Load<TrackLevelData>("Levels/" + level));
            }
            // Only written when absent, so a value already saved is never overwritten.
            if (!PlayerPrefs.HasKey("yearClass"))
            {
                PlayerPrefs.SetInt("yearClass", 2014);
            }
        }

        /// <summary>
        /// The card prefabs the card definitions name: a blank card face with the title,
        /// description, picture and overlays CardTemplate fills in; trick cards' faces
        /// (Cards/TrickCardTemplate) also show the trick type.
        /// </summary>
        private static void ManagersBuildCardTemplates()
        {
            ManagersBuildCardTemplate("Cards/CardTemplate", false);
            ManagersBuildCardTemplate("Cards/TrickCardTemplate", true);
        }

        private static void ManagersBuildCardTemplate(string path, bool trick)
        {
            GameObject card = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            // The card and every widget get the same layer 5, so anything that filters by layer
            // treats the whole card alike.
            card.layer = 5;
            CardTemplate template = card.AddComponent<CardTemplate>();
            template.Title = ManagersCardWidget<UILabel>(card, "Title");
            template.Description = ManagersCardWidget<UILabel>(card, "Description");
            template.Multiplier = ManagersCardWidget<UILabel>(card, "Multiplier");
            UISprite background = ManagersCardWidget<UISprite>(card, "Background");
            template.Sprite = background;
            // The background is both the main sprite and the only tintable widget.
            template.TintableObjects = new UISprite[] { background };
            template.m_ForegroundSprite = ManagersCardWidget<UISprite>(card, "Foreground");
            template.LockedOverlay = ManagersCardWidget<UISprite>(card, "Locked").gameObject;
            template.EquippedOverlay = ManagersCardWidget<UISprite>(card, "Equipped").gameObject;
            template.m_ProgressBarAnchor = Child(card, "ProgressBarAnchor").transform;
            template.Shadow = ManagersCardWidget<UISprite>(card, "Shadow").gameObject;
            template.FeatureSprite = ManagersCardWidget<UISprite>(card, "Feature");
            template.m_CircleHighlight = ManagersCardWidget<UISprite>(card, "CircleHighlight").gameObject;
            template.m_SquareHighlight = ManagersCardWidget<UISprite>(card, "SquareHighlight").gameObject;
            template.m_DiamondHighlight = ManagersCardWidget<UISprite>(card, "DiamondHighlight").gameObject;
            template.m_SignatureOverlay = ManagersCardWidget<UISprite>(card, "SignatureOverlay").gameObject;
            if (trick)
            {
                GameObject icon = Child(card, "TrickTypeIcon");
                Set(template, "m_TrickTypeIcon", icon);
                Set(template, "m_AirSprite", ManagersCardWidget<UISprite>(icon, "Air"));
                Set(template, "m_GrindSprite", ManagersCardWidget<UISprite>(icon, "Grind"));
            }
            // The collider is added after the widgets and covers the card as one object.
            card.AddComponent<BoxCollider>();
            // Registered under its full path, with the object named after the last segment.
            Resources.Register(path, card);
        }

        private static T ManagersCardWidget<T>(GameObject card, string name) where T : Component
        {
            GameObject go = Child(card, name);
            go.layer = 5;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Message spaces are the screens' MessageManagerSpaceName values; each message type shows
        /// on the UI panel of the same name.
        /// </summary>
        private void ManagersBuildMessages(GameObject root)
        {
            MessageManager messages = Child(root, "MessageManager").AddComponent<MessageManager>();
            // These names must match the screens' MessageManagerSpaceName values exactly. Each
            // space shows at most one message at a time.
            string[] spaces = { "Competitions", "MainMenuPanel", "EventsScene", "StorePanel" };
            messages.m_MsgSpaceData = new MessageManager.MessageSpaceData[spaces.Length];
            for (int i = 0; i < spaces.Length; i++)
            {
                messages.m_MsgSpaceData[i] = new MessageManager.MessageSpaceData();
                messages.m_MsgSpaceData[i].m_SpaceName = spaces[i];
                messages.m_MsgSpaceData[i].m_MaxMessagesPerSpace = 1;
            }
            // List order is the priority order. Only the update popup may show before the
            // tutorial.
            messages.MessagePriorities = new List<MessageManager.MessageTypeData>
            {
                ManagersMessageType("UpdateAvailablePopupData", "UpdateAvailablePopup", true),
                ManagersMessageType(TrophyCollectPopup.kMessageTypeName, "TrophyCollectPopup", false),
                ManagersMessageType("ActiveSale", "NewContent", false),
            };
        }

        private static MessageManager.MessageTypeData ManagersMessageType(string type, string panel, bool beforeTutorial)
        {
            MessageManager.MessageTypeData data = new MessageManager.MessageTypeData();
            data.typeName = type;
            data.allowBeforeTutorial = beforeTutorial;
            // Every type shows only in these two spaces, never in EventsScene or StorePanel, on
            // the panel named by the type's panel argument.
            foreach (string space in new[] { "Competitions", "MainMenuPanel" })
            {
                MessageManager.ScreenData screen = new MessageManager.ScreenData();
                screen.enabled = true;
                screen.presentationSpaceName = space;
                screen.messagePanelName = panel;
                data.screenData.Add(screen);
            }
            return data;
        }

        private void ManagersBuildPerformance(GameObject root)
        {
            PerformanceDetector detector = Child(root, "PerformanceDetector").AddComponent<PerformanceDetector>();
            detector._config = Resources.Load<TextAsset>("Config/PerformanceConfig");
            detector.fallbackSetting = new PerformanceDetector.Settings();
            // The fallback setting is medium performance, 30 fps target, quality level 1 and LOD
            // bias 1.
            detector.fallbackSetting.performance = PerformanceDetector.PerformanceLevel.MEDIUM;
            detector.fallbackSetting.targetFPS = 30;
            detector.fallbackSetting.qualityLevel = 1;
            detector.fallbackSetting.lodBias = 1f;
        }

        private void ManagersBuildRarityColours(GameObject root)
        {
            RarityColourManager rarity = Child(root, "RarityColourManager").AddComponent<RarityColourManager>();
            string[] fields = { "m_CommonColours", "m_UncommonColours", "m_RareColours", "m_EpicColours", "m_LegendaryColours" };
            // Colours are matched to fields by index: common light grey, uncommon green, rare
            // blue, epic purple, legendary orange.
            Color[] colours = { new Color(0.8f, 0.8f, 0.8f), new Color(0.3f, 0.8f, 0.3f), new Color(0.2f, 0.5f, 1f), new Color(0.7f, 0.3f, 0.9f), new Color(1f, 0.6f, 0.1f) };
            for (int i = 0; i < fields.Length; i++)
            {
                RarityColourManager.RarityColours entry = new RarityColourManager.RarityColours();
                entry.LightColour = colours[i];
                Set(rarity, fields[i], entry);
            }
        }

        /// <summary>
        /// The GameController's tutorial manager: the eight onboarding tutorials StartFTUXifNew
        /// queues, each waiting for the game state it teaches, and the auto-run welcome that shows
        /// the welcome screen until the first run starts.
        /// </summary>
        private void ManagersBuildTutorials(GameObject root)
        {
            GameObject go = Child(root, "TutorialMgr");
            TutorialManager = go.AddComponent<TutorialMgr>();
            List<TutorialMgr.TutorialEntry> entries = new List<TutorialMgr.TutorialEntry>();
            // Only the welcome auto-runs. It sets "fte" and the Welcome flag, waits for
            // PlayLevelState, then clears them in reverse order.
            entries.Add(ManagersTutorial(go, "TutorialWelcome", true,
                ManagersFlagStep("fte", true), ManagersFlagStep(Tutorials.Welcome, true),
                ManagersStateStep("PlayLevelState"),
                ManagersFlagStep(Tutorials.Welcome, false), ManagersFlagStep("fte", false)));
            // These run in list order, each waiting for the state it teaches.
            entries.Add(ManagersTutorial(go, "TutorialRunStart", false, ManagersStateStep("PlayLevelState")));
            entries.Add(ManagersTutorial(go, "TutorialJumpTrick", false, ManagersStateStep("PlayLevelState")));
            entries.Add(ManagersTutorial(go, "TutorialSprint", false, ManagersStateStep("PlayLevelState")));
            entries.Add(ManagersTutorial(go, "TutorialObstacleRace", false, ManagersStateStep("PlayLevelState")));
            entries.Add(ManagersTutorial(go, "TutorialPerfectLanding", false, ManagersStateStep("PlayLevelState")));
            entries.Add(ManagersTutorial(go, "TutorialOvertime", false, ManagersStateStep("RunSuccessfulState")));
            entries.Add(ManagersTutorial(go, "TutorialRunEnd", false, ManagersStateStep("LevelResultState")));
            // Waits for the results and then the front end, and only then sets the saved pref that
            // marks the tutorials as run.
            entries.Add(ManagersTutorial(go, "TutorialOnboardingComplete", false, ManagersStateStep("LevelResultState"), ManagersStateStep("FrontEndState"),
                ManagersPrefStep("keyHasRunTutorials}%1lb=eUYn1>f25k11fq")));
            Set(TutorialManager, "m_Entries", entries.ToArray());
            Set(Game, "m_UITutorialMgr", TutorialManager);
        }

        /// <summary>A tutorial under the manager with its steps as inactive children, in order.</summary>
        private static TutorialMgr.TutorialEntry ManagersTutorial(GameObject mgr, string name, bool autoRun, params Func<GameObject, TutorialState>[] steps)
        {
            GameObject go = Child(mgr, name);
            Tutorial tutorial = go.AddComponent<Tutorial>();
            for (int i = 0; i < steps.Length; i++)
            {
                // Steps are named from Step1 in array order and start inactive. The tutorial
                // activates them.
                GameObject step = Child(go, "Step" + (i + 1));
                step.SetActive(false);
                steps[i](step);
            }
            TutorialMgr.TutorialEntry entry = new TutorialMgr.TutorialEntry();
            entry.PlayerPrefsName = name;
            entry.Tutorial = tutorial;
            entry.AutoRun = autoRun;
            // Every tutorial saves its own completion under PlayerPrefsName, which is the tutorial
            // object's name.
            entry.AutoSaveCompleted = true;
            return entry;
        }

        private static Func<GameObject, TutorialState> ManagersFlagStep(string flag, bool value)
        {
            // The flag and value are captured here and applied when the step's object is created.
            return go =>
            {
                TutSetFlag step = go.AddComponent<TutSetFlag>();
                Set(step, "m_Flag", flag);
                Set(step, "m_Value", value);
                return step;
            };
        }

        /// <summary>A step that sets a saved flag: the onboarding's last step marks the tutorials as run.</summary>
        private static Func<GameObject, TutorialState> ManagersPrefStep(string key)
        {
            return go =>
            {
                TutSetPlayerPrefBool step = go.AddComponent<TutSetPlayerPrefBool>();
                Set(step, "m_PrefKey", key);
                Set(step, "m_PrefValue", true);
                return step;
            };
        }

        private static Func<GameObject, TutorialState> ManagersStateStep(string state)
        {
            return go =>
            {
                TutWaitForState step = go.AddComponent<TutWaitForState>();
                Set(step, "m_StateTypeName", state);
                return step;
            };
        }

        /// <summary>
        /// The music controller with the tracks the game plays by id, the sound settings, and the
        /// named sound pools.
        /// </summary>
        private void ManagersBuildAudio(GameObject root)
        {
            GameObject musicObject = Child(root, "ValteriaMusicController");
            ValteriaMusicController music = musicObject.AddComponent<ValteriaMusicController>();
            Set(music, "m_TransitionDuration", 0.5f);
            // ids and clips are matched by index; ids[i] plays clips[i] at volume 0.6. The default
            // ambient uses 0.4.
            string[] ids = { "mysterymansmenu_vers_1", LoadingScreenState.InGameMusicID, "er_Music" };
            string[] clips = { "MainMenu", "InGame", "Results" };
            Music[] tracks = new Music[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                tracks[i] = new Music();
                Set(tracks[i], "m_MusicID", ids[i]);
                Set(tracks[i], "m_Audio", ManagersClip("Audio/Music/" + clips[i], 0.6f));
            }
            Set(music, "m_Music", tracks);
            Set(music, "m_DefaultAmbient", ManagersMusic("DefaultAmbient", "Audio/Music/Ambient"));

            Child(root, "AudioController", typeof(AudioController));
            ManagersAdd<FFAudioPoolManager>(root, "FFAudioPoolManager", "m_AudioPools", new List<FFAudioPool>
            {
                Resources.Load<FFAudioPool>("Data/Audio/FFAudioPool_UI"),
                Resources.Load<FFAudioPool>("Data/Audio/FFAudioPool_Game"),
                Resources.Load<FFAudioPool>("Data/Audio/FFAudioPool_Music"),
            });
        }

        private static Music ManagersMusic(string id, string clip)
        {
            Music music = new Music();
            Set(music, "m_MusicID", id);
            Set(music, "m_Audio", ManagersClip(clip, 0.4f));
            return music;
        }

        private static AudioPoolClip ManagersClip(string path, float volume)
        {
            AudioPoolClip clip = new AudioPoolClip();
            clip.m_Clip = Resources.Load<AudioClip>(path);
            clip.m_Volume = volume;
            return clip;
        }

        /// <summary>
        /// The store and its billing manager are internal to the game, so they are added by type
        /// name; the spend sounds name the UI pool.
        /// </summary>
        private void ManagersBuildStore(GameObject root)
        {
            // Assembly.GetType returns null when no type has that full name. A namespaced type
            // must be named with its namespace, as the IAP manager's is.
            Type storeType = typeof(GameController).Assembly.GetType("StoreManager");
            Component store = Child(root, "StoreManager").AddComponent(storeType);
            // Both sounds name the UI pool, which is loaded as FFAudioPool_UI in
            // ManagersBuildAudio.
            Set(store, "m_SpendSparksSound", new FFSoundMarker("FFAudioPool_UI", "SpendSparks"));
            Set(store, "m_SpendKudosSound", new FFSoundMarker("FFAudioPool_UI", "SpendKudos"));
            Child(root, "GameIAPManager").AddComponent(typeof(GameController).Assembly.GetType("BrivaRo.Store.GameIAPManager"));
        }

        /// <summary>A manager with one serialized field set, as the scene file holds it.</summary>
        private static T ManagersAdd<T>(GameObject parent, string name, string field, object value) where T : Component
        {
            T component = Child(parent, name).AddComponent<T>();
            Set(component, field, value);
            return component;
        }
    }
}
