/*
 * Integration tests that boot the game scene, advance simulated time with Engine.Run, Frame and
 * Background, and check the results through singletons, saved settings, screen dumps and captured
 * log output. They cover XP carry-over, tutorials, achievements and leaderboards, music and sound
 * settings, analytics events, server data overrides, character and camera setup, and the
 * FenleZo128 generator. Most tests start with Boot; the random-generator tests don't. Tests that
 * change shared state restore it in finally blocks, such as the console writer, log handlers, an
 * environment variable and a tutorial flag, so that later tests see the normal setup.
 */
using System.Linq;
using BrivaRo.Random;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SystemsTests
    {
        /// <summary>
        /// Builds the scene and runs 12 simulated seconds so startup is finished before any test
        /// touches the singletons.
        /// </summary>
        private static SceneBuilder Boot()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            return scene;
        }

        [Fact]
        public void XPCarriesOverThroughSeveralLevelsIsSavedAndThePopupShowsTheLevelsCards()
        {
            SceneBuilder scene = Boot();
            XPLevelModel xp = XPManager.Instance.CurrentXPLevel;

            // The assertion requires IncrementXPPoints to return true for 290 points.
            // IncrementLevel then applies the level-up, and the checks below expect the points to
            // carry through to level 3 with 20 left over and no further level-up pending.
            Assert.True(xp.IncrementXPPoints(290));
            xp.IncrementLevel();
            UISingletonScreen<LevelUpPopup>.Instance.ShowMenu();
            // One frame lets the popup build its card grid before the screen is read.
            Engine.Frame();

            Assert.Equal(3, xp.XPLevel);
            Assert.Equal(20, xp.XPPoints);
            Assert.False(xp.LevelUpPending());
            User.Instance.GetSetting("xpLevel", out string saved);
            // The saved value is JSON holding both the level and the leftover points.
            Assert.Equal("{\"xpLevel\":3,\"xpPoints\":20}", saved);
            string screen = scene.DescribeScreen();
            Assert.Contains("LevelUpPopup", screen);
            Assert.Equal(4, GameObject.Find("LevelUpCardGrid").transform.childCount);
        }

        [Fact]
        public void OnboardingTutorialsRunAndAreSavedWhileTheLevelStartTutorialShowsOnce()
        {
            SceneBuilder scene = Boot();
            TrackLevelData level = Competitions.CompetitionController.Instance.CurrentCompetition.TrackLevel;
            // The triggers are enabled only for the welcome run. The finally block turns them off
            // again even if the click or the run throws, because the level data is shared with
            // other tests.
            level.EnableContextualTutorialTriggers = true;
            try
            {
                scene.Click("WelcomePlayButton");
                Engine.Run(12f);
            }
            finally
            {
                level.EnableContextualTutorialTriggers = false;
            }

            // The completion key's format is a hidden string without "{0}", so all entries share one key.
            TutorialMgr tutorials = GameController.Instance.UITutorialMgr;
            foreach (string name in new[] { "TutorialWelcome", "TutorialRunStart", "TutorialJumpTrick", "TutorialSprint" })
            {
                Assert.True(tutorials.FindTutorialEntryByPrefKey(name).IsComplete, name);
            }
            User.Instance.GetSetting("ContextualTutorialCount_LevelStartJump", out int jump);
            User.Instance.GetSetting("ContextualTutorialCount_LevelStartAirTrick", out int air);
            // A sum of exactly 1 means only one of the two level-start tutorials was shown, and it
            // was shown once.
            Assert.Equal(1, jump + air);
            Assert.Matches("panel Tutorial(Jump|AirTrick) ", scene.DescribeScreen());
            // The setting must both exist and be true. The key is used exactly as written.
            Assert.True(User.Instance.GetSetting("keyHasDoneTutorials}%1lb=eUYn1>f25k11fq", out bool queued) && queued);
        }

        [Fact]
        public void SignedInAchievementsReportLevelProgressToTheSocialPlatform()
        {
            Boot();
            // signedIn is nullable, so if the callback never runs it stays null and Assert.True
            // fails.
            bool? signedIn = null;
            Assert.False(FFAchievements.FFAchievementManager.Instance.LoggedIn);
            Assert.True(FFAchievements.FFAchievementManager.Instance.SignIn(ok => signedIn = ok));
            Engine.Frame();
            Assert.True(signedIn);

            XPManager.Instance.CurrentXPLevel.IncrementXPPoints(370);
            XPManager.Instance.CurrentXPLevel.IncrementLevel();

            UnityEngine.SocialPlatforms.IAchievement[] reported = null;
            // The next line reads reported straight away, so the test expects this callback to run
            // before LoadAchievements returns.
            Social.LoadAchievements(list => reported = list);
            UnityEngine.SocialPlatforms.IAchievement level = System.Array.Find(reported, a => a.id == "achievement_reach_level_5");
            Assert.Equal(60.0, level.percentCompleted);
        }

        [Fact]
        public void StartSoundPlaysPooledMusicCrossFadesToTheRunAndTheSettingsSwitchThemOffAndOn()
        {
            SceneBuilder scene = Boot();
            AudioSource music = ValteriaMusicController.Instance.GetComponent<AudioSource>();
            Assert.Equal("MainMenu", music.clip.name);
            Assert.True(music.isPlaying);
            // The host gives the welcome screen no start sound, so the test names the UI pool's.
            typeof(WelcomeScreen).GetField("m_StartGameSound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(UnityEngine.Object.FindObjectOfType<WelcomeScreen>(), new FFPooledAudio.FFSoundMarker("FFAudioPool_UI", "Click"));

            scene.Click("WelcomePlayButton");
            // This is checked before any time passes, so the click sound has to start on a pooled
            // source within the click itself.
            Assert.Contains(scene.AudioPool.GetComponentsInChildren<AudioSource>(), source => source.isPlaying && source.clip.name == "Click");
            Engine.Run(8f);
            Assert.Equal("InGame", music.clip.name);
            // The volume is compared to three decimal places, which allows for rounding left over
            // from the cross-fade.
            Assert.Equal(0.6f, music.volume, 3);

            AudioController.Instance.musicEnabled = false;
            Engine.Run(1f);
            Assert.Equal(0f, music.volume);
            // Turning music off both silences the source and saves "music" as false.
            Assert.True(User.Instance.GetSetting("music", out bool on) && !on);
            AudioController.Instance.musicEnabled = true;
            Engine.Run(1f);
            Assert.Equal(0.6f, music.volume, 3);
            // Music switched off from the pause menu's settings stays off when the run resumes.
            Engine.Background(5f);
            Engine.Frames(2);
            AudioController.Instance.musicEnabled = false;
            scene.Click("ResumeButton");
            Engine.Run(1f);
            Assert.False(music.isPlaying);
            AudioController.Instance.musicEnabled = true;
            AudioController.Instance.sfxEnabled = false;
            // Turning sound effects off sets the listener volume to 0 at once, without a frame in
            // between.
            Assert.Equal(0f, AudioListener.volume);
            // Sound effects off leave the music heard: its source ignores the listener's volume.
            Engine.Run(1f);
            Assert.True(music.isPlaying && music.ignoreListenerVolume);
            AudioController.Instance.sfxEnabled = true;
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void GameEventsReachFlurryUnityAndFirebaseStartedAtBoot()
        {
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter printed = new System.IO.StringWriter();
            // Console output and Unity log messages both go into one writer, so each kind of
            // analytics line can be found in a single string.
            System.Console.SetOut(printed);
            Application.LogCallback record = (message, trace, type) => printed.WriteLine(message);
            Application.logMessageReceived += record;
            try
            {
                Boot();
                XPManager.Instance.CurrentXPLevel.IncrementXPPoints(100);
                XPManager.Instance.CurrentXPLevel.IncrementLevel();
                // The competition's end reports what was spent in it.
                User.Instance.SetSetting(UserSettingID.SparkSpender_SparksSpent, 750);
                User.Instance.SetSetting(UserSettingID.KudosSpender_KudosSpent, 5);
                Competitions.CompetitionInstance today = Competitions.CompetitionController.Instance.CurrentCompetition;
                // Backgrounding until 60 s past the competition's end time puts the clock past the
                // end time. The explicit check on the next line then ends the competition and
                // reports the spend set above.
                Engine.Background((float)(today.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow).TotalSeconds + 60f);
                Competitions.CompetitionController.Instance.CheckForExpiredCompetition();
            }
            finally
            {
                Application.logMessageReceived -= record;
                System.Console.SetOut(console);
            }

            string text = printed.ToString();
            Assert.DoesNotContain("Could not find FlurryKey", text);
            Assert.Contains("[Metrics] Flurry Analytics Initialised", text);
            Assert.Contains("[Firebase] analytics collection enabled", text);
            Assert.Contains("[Flurry] event xp_level_increased {\"newXPLevel\":\"2\"", text);
            Assert.Contains("[Analytics] event xp_level_increased", text);
            // The 750 sparks and 5 kudos set before expiry must appear in the competition-end
            // event.
            Assert.Contains("\"sparksExpendedThisRun\":\"750\",\"kudosExpendedThisRun\":\"5\"", text);
        }

        [Fact]
        public void ServerOverridesReachTheLocalDataLoadedThroughTheHybridAssets()
        {
            // The N format gives a GUID without hyphens, so each run gets its own fresh folder
            // name.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hybrid-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(ServerFolder(), "stubs", "SelnoRelClient", "data")))
            {
                System.IO.File.Copy(file, System.IO.Path.Combine(folder, System.IO.Path.GetFileName(file)));
            }
            // The stub data files are copied and then HybridAssets.json is added. It overrides one
            // field of CompetitionControllerDataServer and leaves the rest of the stub data as it
            // is.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "HybridAssets.json"),
                "{\"HybridAssetList\":{\"Data/Competitions/CompetitionControllerDataServer\":{\"LeaderboardMaxCollectionWindowHours\":48}}}");
            // SELNOREL_DATA points the boot at this folder. It is cleared and the folder deleted
            // in finally, so other tests boot with the default data.
            System.Environment.SetEnvironmentVariable("SELNOREL_DATA", folder);
            try
            {
                Boot();
                Assert.Equal(48, Competitions.CompetitionController.Instance.DataServer.LeaderboardMaxCollectionWindowHours);
                // The override changes only the window hours, and the competition order still
                // comes from the copied stubs with two entries.
                Assert.Equal(2, Competitions.CompetitionController.Instance.DataServer.CompetitionOrder.Length);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SELNOREL_DATA", null);
                System.IO.Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Walks up the parent directories from the test binaries until one contains
        /// stubs/SelnoRelClient/data, and returns that directory.
        /// </summary>
        private static string ServerFolder()
        {
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(System.AppContext.BaseDirectory);
            while (!System.IO.Directory.Exists(System.IO.Path.Combine(directory.FullName, "stubs", "SelnoRelClient", "data")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }

        [Fact]
        public void TheRunDressesTheCharacterQueuesItsAnimationSwitchesCamerasAndAppliesTheZoneEffect()
        {
            SceneBuilder scene = Boot();
            scene.Click("WelcomePlayButton");
            Engine.Run(12f);

            Assert.Equal("Miderel", scene.Characters.CharacterName);
            Assert.Equal("Character_Default", scene.Characters.CurrentOutfit["Character"]);
            Assert.Equal("Board_Default", scene.Characters.CurrentOutfit["Skateboard"]);
            // Animation names are hidden strings: every one reads as its id.
            Assert.Equal("375759357", UnityEngine.Object.FindObjectOfType<AnimationManager>().CurrentAnimation);
            Assert.Equal("Cam_375765347", scene.Cameras.CurrentBehaviour.name);
            Assert.Equal("City", EffectsManager.Instance.CurrentEffect.effectName);

            // The camera object's name is "Cam_" followed by the behaviour name, as the assertion
            // after the run shows.
            GameController.Instance.SetCameraBehaviour("cameraRump", true);
            EffectsManager.Instance.DoEffect("Base");
            Engine.Run(1f);
            Assert.Equal("Cam_cameraRump", scene.Cameras.CurrentBehaviour.name);
            Assert.Equal("Base", EffectsManager.Instance.CurrentEffect.effectName);
        }

        [Fact]
        public void SeededFenleZoRepeatsThroughItsHexSeedAndShufflesAlike()
        {
            FenleZo128 first = new FenleZo128();
            first.ReSeed("0000000100000002fffffffe00000004");
            // One value is drawn before the export, so the second generator is seeded from the
            // first one's advanced state, not from the original seed.
            first.NextInt();
            string hex = first.ExportSeedHash();
            FenleZo128 second = new FenleZo128();
            // From here on both generators should produce the same sequence: the same shuffle and
            // the same next integer.
            second.ReSeed(hex);

            int[] a = { 1, 2, 3, 4, 5, 6, 7, 8 };
            int[] b = (int[])a.Clone();
            first.Shuffle(a);
            second.Shuffle(b);
            Assert.Equal(a, b);
            Assert.NotEqual(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, a);
            // Sorting the shuffled array must give back 1 to 8, so Shuffle only reorders the
            // elements and loses or duplicates none.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, a.OrderBy(x => x));
            Assert.Equal(first.NextInt(), second.NextInt());
            // FFSystemRandom wraps a seeded System.Random, and its NextInt must be non-negative.
            Assert.InRange(new FFSystemRandom(new System.Random(7)).NextInt(), 0, int.MaxValue);
        }

        [Fact]
        public void FenleZoRejectsShortAndAllZeroSeeds()
        {
            FenleZo128 random = new FenleZo128();
            // Each of three seeds must be rejected with SeedNotAcceptableException: a 3-character
            // string, a 32-character string of zeros, and a 3-element int array.
            Assert.Throws<FenleZo128.SeedNotAcceptableException>(() => random.ReSeed("abc"));
            Assert.Throws<FenleZo128.SeedNotAcceptableException>(() => random.ReSeed(new string('0', 32)));
            Assert.Throws<FenleZo128.SeedNotAcceptableException>(() => random.ReSeed(new[] { 1, 2, 3 }));
        }

        [Fact]
        public void SlowMotionJumpTutorialOnLevelATrackWaitsForATapThenRestoresTime()
        {
            SceneBuilder scene = Boot();
            Competitions.CompetitionController.Instance.SetDebugCompetition("Data/Levels/Level_A.level");
            // Loads the Level_A track for the debug competition. The callback is ignored, and the
            // 2 s run that follows lets loading finish.
            GameController.Instance.TrackController.StartLoadLevel(Competitions.CompetitionController.Instance.CurrentCompetition.TrackLevel, _ => { });
            Engine.Run(2f);
            scene.Click("WelcomePlayButton");
            // The trigger sits 20 m into the Sparks piece, which follows the 60 m Start piece.
            for (int i = 0; i < 900 && Time.timeScale > 0.1f; i++)
            {
                Engine.Frame();
            }

            Assert.InRange(Time.timeScale, 0f, 0.1f);
            // 60 m of Start plus 20 m into Sparks puts the trigger near 80 m, and the range allows
            // 10 m either side.
            Assert.InRange(scene.Player.DistanceUnscaled, 70f, 90f);
            Assert.Contains("panel TutorialJump ", scene.DescribeScreen());
            // The tap command's output goes to TextWriter.Null, so only its effect on the game is
            // checked.
            new Commands(scene, System.IO.TextWriter.Null).Run("tap");
            Engine.Run(2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("panel TutorialJump ", scene.DescribeScreen());
            Assert.Contains("panel TutorialSuccess ", scene.DescribeScreen());
        }

        [Fact]
        public void ASignedInPlayersRunScoreReachesThePlatformLeaderboardFromTheResults()
        {
            SceneBuilder scene = Boot();
            FFAchievements.FFAchievementManager.Instance.SignIn(ok => { });
            scene.Click("WelcomePlayButton");
            Engine.Run(12f);
            ScoreController.Instance.AddTrick("Trick_5050", 300f, 0);
            // Ending the combo adds the 300-point trick to the score before the run is left.
            ScoreController.Instance.EndCombo(false);
            Engine.Run(0.5f);
            Commands commands = new Commands(scene, System.IO.TextWriter.Null);
            // Escape, ExitButton and then YesButton leave the run. Only the confirmation step is
            // captured, because the score report is printed then.
            commands.Run("key Escape");
            commands.Run("click ExitButton");
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter printed = new System.IO.StringWriter();
            System.Console.SetOut(printed);
            try
            {
                commands.Run("click YesButton");
                Engine.Run(2f);
            }
            finally
            {
                System.Console.SetOut(console);
            }

            // The printed score must match ScoreController's final score exactly.
            Assert.Contains("[Social] score " + ScoreController.Instance.Score + " on leaderboard_endless_score", printed.ToString());
        }
    }
}
