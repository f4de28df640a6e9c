using System;
using System.Diagnostics;
using System.IO;
using BrivaRo;
using CodeStage.AntiCheat.ObscuredTypes;
using GameStates;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The front end from the booted game: server sync, settings, localisation, save data, screen
    /// navigation and performance tiering.
    /// </summary>
    public class FrontEndTests
    {
        /// <summary>
        /// Holds the key down for one frame, releases it, then gives two frames for the screen or
        /// state change to show before the caller checks.
        /// </summary>
        private static void Press(KeyCode key)
        {
            Input.HostKeyDown(key);
            Engine.Frame();
            Input.HostKeyUp(key);
            Engine.Frames(2);
        }

        /// <summary>
        /// The first line of DescribeScreen is the top screen. The description must contain a
        /// newline, or Substring throws.
        /// </summary>
        private static string TopScreen(SceneBuilder scene)
        {
            string screen = scene.DescribeScreen();
            return screen.Substring(0, screen.IndexOf('\n')).Trim();
        }

        /// <summary>
        /// Runs <paramref name="test"/> with the saved player in a fresh temporary PlayerPrefs file.
        /// </summary>
        internal static void WithSaveFile(Action test)
        {
            // A new name on every call, so no test reads a file another test left behind.
            string path = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", path);
            try
            {
                test();
            }
            finally
            {
                // The variable is cleared before Reload, so PlayerPrefs reads its default place
                // again and not the file about to go. File.Delete does nothing if the test never
                // saved.
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", null);
                PlayerPrefs.Reload();
                File.Delete(path);
            }
        }

        /// <summary>
        /// A first start: the welcome screen's Play, <paramref name="inRun"/> in the run,
        /// <paramref name="inPause"/> on the pause menu, then End Run, which releases the run's
        /// saving lock. The file is saved and the game starts again from it, as a returning player.
        /// </summary>
        private static SceneBuilder RestartAfterFirstRun(Action<SceneBuilder> inRun = null, Action<SceneBuilder> inPause = null)
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            Assert.Equal("top screen: WelcomeScreen", TopScreen(scene));
            scene.Click("WelcomePlayButton");
            // 12 s covers the intro as in the boot test: 2 s, then 2 s, then 8 s to the timed run.
            Engine.Run(12f);
            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
            inRun?.Invoke(scene);
            Press(KeyCode.Escape);
            Assert.IsType<PauseState>(scene.Game.GetTopGameState());
            inPause?.Invoke(scene);
            Assert.StartsWith("clicked", scene.Click("ExitButton"));
            Assert.StartsWith("clicked", scene.Click("YesButton"));
            Engine.Run(1f);
            // All saving locks must be released before the save. Otherwise the returning player
            // would not see the run's changes.
            Assert.Equal(0, User.Instance.SavingLockCount);
            // Written to the file before the second Build, which starts from it.
            PlayerPrefs.Save();

            scene = SceneBuilder.Build();
            Engine.Run(12f);
            return scene;
        }

        // ---- 2: server sync ----

        [Fact]
        public void OfflineBootShowsTheRetryMessageAndRecoversWhenTheConnectionComesBack()
        {
            Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", "1");
            try
            {
                SceneBuilder scene = SceneBuilder.Build();
                // ServerSyncJob's watchdog times the request on the wall clock (10 s), not by frames.
                Stopwatch watch = Stopwatch.StartNew();
                // At most 30 s of wall clock, one engine second per pass, enough for the 10 s
                // watchdog to fire.
                while (UIScreenBase.TopScreen != Message.Instance && watch.Elapsed.TotalSeconds < 30)
                {
                    Engine.Run(1f);
                }
                Assert.IsType<LoadGameState>(scene.Game.GetTopGameState());
                string offline = scene.DescribeScreen();
                Assert.Contains("No connection", offline);
                Assert.Contains("[Retry]", offline);

                // Cleared before Retry, so the retry can reach the server.
                Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", null);
                Assert.StartsWith("clicked", scene.Click("TickButton"));
                Engine.Run(12f);

                Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
                Assert.Equal("top screen: WelcomeScreen", TopScreen(scene));
            }
            finally
            {
                // Cleared again here, so a failed assertion does not leave later tests offline.
                Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", null);
            }
        }

        [Fact]
        public void ACompetitionThatExpiresOnTheMainMenuRunsTheServerSyncAndLoadsTheNextOne()
        {
            WithSaveFile(() =>
            {
                SceneBuilder scene = RestartAfterFirstRun();
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
                // The leaderboard id tells the competition before the sync from the one after it.
                string before = Competitions.CompetitionController.Instance.CurrentCompetition.LeaderboardId;

                // The server's clock runs with engine time; time away past its end ends today's competition.
                Engine.Background((float)(Competitions.CompetitionController.Instance.CurrentCompetition.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow).TotalSeconds + 60f);
                // Half a second is enough for the game to notice the expiry and push the sync
                // state.
                Engine.Run(0.5f);
                Assert.IsType<ServerSyncState>(scene.Game.GetTopGameState());
                Engine.Run(12f);
                Assert.StartsWith("clicked", scene.Click("ContinueButton"));
                Engine.Run(3f);

                Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
                Assert.NotEqual(before, Competitions.CompetitionController.Instance.CurrentCompetition.LeaderboardId);
            });
        }

        // ---- 22: settings ----

        [Fact]
        public void SettingsFromTheMainMenuSaveAndApplySoundAndMusicAndChangeTheLanguage()
        {
            WithSaveFile(() =>
            {
                SceneBuilder scene = RestartAfterFirstRun();
                Assert.StartsWith("clicked", scene.Click("SettingsButton"));
                Engine.Run(0.5f);
                Assert.Equal("top screen: SettingsScreen", TopScreen(scene));

                // The first ToggleButton is sound effects; turning it off saves the setting and
                // mutes the listener.
                scene.Click("ToggleButton");
                bool saved;
                // GetSetting is true when the key exists and gives its value through saved.
                Assert.True(User.Instance.GetSetting("sfx", out saved));
                Assert.False(saved);
                Assert.Equal(0f, AudioListener.volume);
                // ToggleButton#2 is the music toggle.
                scene.Click("ToggleButton#2");
                Assert.True(User.Instance.GetSetting("music", out saved));
                Assert.False(saved);
                Assert.False(ValteriaMusicController.Instance.MusicOn);

                Assert.StartsWith("clicked", scene.Click("SettingButton"));
                Assert.Equal("top screen: LanguagePopup", TopScreen(scene));
                Assert.StartsWith("clicked", scene.Click("Language_fr"));
                Assert.Equal("fr", LocalisationManager.Instance.CurrentLanguage);
                Press(KeyCode.Escape);
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
                Assert.Contains("button PlayButton [Jouer]", scene.DescribeScreen());
                // Reopened so its labels show the new language, not the ones built before the
                // change.
                scene.Click("SettingsButton");
                Engine.Run(0.5f);
                string settings = scene.DescribeScreen();
                Assert.Contains("SettingsTitle: Réglages", settings);
                Assert.Contains("SettingName: Son", settings);
            });
        }

        // ---- 23: localisation ----

        [Fact]
        public void LabelsAreInTheDevicesLanguageAndAKeyTheTableLacksShowsAsTheKey()
        {
            // UNITY_LANGUAGE sets the device language that the game starts in.
            Environment.SetEnvironmentVariable("UNITY_LANGUAGE", "French");
            try
            {
                SceneBuilder scene = SceneBuilder.Build();
                Engine.Run(12f);
                Assert.Equal("fr", LocalisationManager.Instance.CurrentLanguage);
                string screen = scene.DescribeScreen();
                Assert.Contains("WelcomeTitle: Touchez pour jouer", screen);
                Assert.Contains("button WelcomePlayButton [Jouer]", screen);
                // A key missing from the table comes back wrapped in angle brackets.
                Assert.Equal("<NoSuchKey>", LocalisationManager.Instance.GetLocalisation("NoSuchKey"));
                // A trophy card is named in the language too, and a perk card's template says what it does.
                CardManager cards = CardManager.Instance;
                Assert.Equal("Rang 4", LocalisationManager.Instance.GetLocalisation(cards.GetCardByName(cards.GetTrophyCardNameByRank(4)).CardText));
                Assert.Equal("Chaque figure de grind rapporte 100 points de plus.", cards.InstantiateCardTemplate(cards.GetCardByName("Perk_BornToGrind"), true).Description.text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_LANGUAGE", null);
            }
        }

        // ---- 24: player save data ----

        [Fact]
        public void ASettingChangedInARunIsHeldByItsSavingLockThenKeptAcrossARestart()
        {
            WithSaveFile(() =>
            {
                SceneBuilder scene = RestartAfterFirstRun(inPause: paused =>
                {
                    Assert.StartsWith("clicked", paused.Click("PauseSettingsButton"));
                    Engine.Frames(3);
                    Assert.StartsWith("clicked", paused.Click("ToggleButton"));
                    // While in a run the setting's change holds one saving lock.
                    Assert.Equal(1, User.Instance.SavingLockCount);
                    Assert.False(AudioController.Instance.sfxEnabled);
                    // Two frames later the key is still not written, so the lock holds back the
                    // save.
                    Engine.Frames(2);
                    Assert.False(ObscuredPrefs.HasKey("sfx"));
                    Assert.StartsWith("clicked", paused.Click("SettingsCloseButton"));
                });

                // The second start is a returning player's: the main menu, with the sound still off.
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
                Assert.False(AudioController.Instance.sfxEnabled);
                Assert.Equal(0f, AudioListener.volume);
            });
        }

        [Fact]
        public void ADeleteAfterASetRemovesAKeyThatWasAlreadyDeleted()
        {
            ObscuredPrefsCacheAdaptor cache = new ObscuredPrefsCacheAdaptor();
            // After this Save the key exists in the backing prefs.
            cache.SetInt("frontend_w20", 1);
            cache.Save();
            cache.DeleteKey("frontend_w20");
            cache.SetInt("frontend_w20", 2);
            // The second delete follows a set, yet the key was already deleted once. The cache
            // must still remove it from the backing prefs on the next Save.
            cache.DeleteKey("frontend_w20");

            Assert.False(cache.HasKey("frontend_w20"));
            cache.Save();
            Assert.False(ObscuredPrefs.HasKey("frontend_w20"));
        }

        // ---- 30: UI navigation ----

        [Fact]
        public void ToastsShowInTheRunAndTheNavBarAndBackButtonMoveBetweenTheMenuScreens()
        {
            WithSaveFile(() =>
            {
                SceneBuilder scene = RestartAfterFirstRun(inRun: running =>
                {
                    ToastManager.Instance.QueueToast(ToastMessageData.CreateMessage("Toast for the test"));
                    Engine.Run(0.5f);
                    Assert.Contains("MessageCenterLabel: Toast for the test", running.DescribeScreen());
                });
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));

                string store = jf.axu(375681378) + "Store" + jf.axu(375681395);
                Assert.StartsWith("clicked", scene.Click(store));
                Engine.Run(1f);
                Assert.Contains("PanelName: Store", scene.DescribeScreen());

                scene.Click("SettingsButton");
                Engine.Run(0.5f);
                Assert.Equal("top screen: SettingsScreen", TopScreen(scene));
                // Escape from settings goes back to the main menu, not past it.
                Press(KeyCode.Escape);
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
                // Escape on the main menu raises a Message. No closes it and leaves the menu in
                // place.
                Press(KeyCode.Escape);
                Assert.Equal("top screen: Message", TopScreen(scene));
                Assert.StartsWith("clicked", scene.Click("NoButton"));
                Engine.Frames(3);
                Assert.Equal("top screen: SwipeMainMenu", TopScreen(scene));
            });
        }

        // ---- 31: performance tiering ----

        [Theory]
        [InlineData(2016, PerformanceDetector.PerformanceLevel.HIGH, 2)]
        [InlineData(2010, PerformanceDetector.PerformanceLevel.LOW, 0)]
        public void TheDevicesYearClassPicksTheQualityLevelFromTheConfig(int yearClass, PerformanceDetector.PerformanceLevel level, int quality)
        {
            SceneBuilder.Build();
            // Set after Build. The detector reads it within the one second that follows.
            PlayerPrefs.SetInt("yearClass", yearClass);
            Engine.Run(1f);

            Assert.True(PerformanceDetector.Instance.isComplete);
            Assert.Equal(level, PerformanceDetector.Instance.performanceLevel);
            Assert.Equal(quality, QualitySettings.GetQualityLevel());
        }

        // ---- 2 and 10: re-syncs ----

        [Fact]
        public void HostsBackgroundIsARealAbsenceThatFlagsASyncOnlyPastTheLimit()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            // The minimum background time is set to 2 s, so 1 s falls below it and 2.5 s above.
            SceneBuilder.Set(scene.Game, "m_ServerSyncMinAppBackgroundTime", 2);
            Commands commands = new Commands(scene, TextWriter.Null);

            commands.Run("background 1");
            Assert.False(scene.Game.IsServerSyncPending);
            commands.Run("background 2.5");
            Assert.True(scene.Game.IsServerSyncPending);
        }

        [Fact]
        public void TheServersForcedSyncRunsOnceFromTheMainMenuThenItStopsAskingForIt()
        {
            WithSaveFile(() =>
            {
                SceneBuilder scene = RestartAfterFirstRun();
                Environment.SetEnvironmentVariable("SELNOREL_MAINTENANCE", "forcesync");
                try
                {
                    // The forced sync starts from the main menu within 3 s.
                    Engine.Run(3f);
                    Assert.IsType<ServerSyncState>(scene.Game.GetTopGameState());
                    Engine.Run(10f);
                    // The variable stays set for these 20 s. Staying in FrontEndState shows the
                    // forced sync is not run again.
                    for (int i = 0; i < 20; i++)
                    {
                        Engine.Run(1f);
                        Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SELNOREL_MAINTENANCE", null);
                }
            });
        }
    }
}
