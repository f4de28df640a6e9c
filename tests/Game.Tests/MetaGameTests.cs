/*
 * Drives the game's meta features end to end in a scene built inside the test process: card
 * upgrades, packs, the store, tickets, competitions, leaderboards, Facebook sign-in and bulletins.
 * Each test calls Boot for a fresh scene, moves simulated time on with Engine.Run, Engine.Frames
 * or Engine.Background, presses UI elements by name through SceneBuilder.Click, and checks the
 * text of DescribeScreen together with player settings and manager state. Tests wrapped in
 * FrontEndTests.WithSaveFile call PlayerPrefs.Save and Boot again to show that state survives a
 * restart. The shared helpers hold the click sequences several tests reuse; RunToResults and
 * QuitRun are internal so other test classes can call them. The environment variables that put the
 * game offline or into maintenance are cleared in finally blocks, so the steps after them run
 * normally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.Store;
using Competitions;
using GameLeaderboards;
using GameStates;
using Host;
using SelnoRelClient.Store.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The meta game around the runs: cards, store, tickets, competitions, leaderboards, Facebook, bulletins.</summary>
    public class MetaGameTests
    {
        /// <summary>
        /// These helpers look the store, card manager and user up on each call instead of keeping
        /// them in fields, so a call made after a second Boot reaches the objects of the new scene.
        /// </summary>
        static StoreManagerBase Store() { return UnityEngine.Object.FindObjectOfType<StoreManagerBase>(); }
        static CardManager Cards { get { return SingletonMonoBehaviour<CardManager>.Instance; } }
        static User Player { get { return SingletonMonoBehaviour<User>.Instance; } }

        /// <summary>
        /// The bool that GetSetting returns is not checked, so a key that is absent yields whatever
        /// GetSetting writes to the out value.
        /// </summary>
        static int Setting(string key)
        {
            int value;
            Player.GetSetting(key, out value);
            return value;
        }

        /// <summary>
        /// Looks an item up by store front and item name, for example Item("Tickets", "Tickets_5")
        /// for the ticket refill.
        /// </summary>
        static StoreItem Item(string front, string name)
        {
            return Store().StoreFrontCollection.GetStoreItem(front, name);
        }

        /// <summary>
        /// Builds a new scene after first calling the store provider's private static
        /// SetUnityPurchasingInitialised with false through reflection, so that a second Boot in
        /// the same test starts purchasing again from scratch.
        /// </summary>
        static SceneBuilder Boot()
        {
            // The platform store's set-up is kept in a static, which outlives a scene in one test process.
            typeof(UnityIAPProvider).GetMethod("SetUnityPurchasingInitialised", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { false });
            SceneBuilder scene = SceneBuilder.Build();
            // Twelve simulated seconds let start-up work finish before a test clicks anything or
            // reads manager state.
            Engine.Run(12f);
            return scene;
        }

        /// <summary>The main menu as a returning player sees it, then the store page from the nav bar.</summary>
        static void OpenStore(SceneBuilder scene)
        {
            // The one-second run after switching menus gives the nav bar time to come up; a click
            // whose result doesn't start with "clicked" fails the test at once, and the two
            // seconds after it let the store page open.
            UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
            UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
            Engine.Run(1f);
            Assert.StartsWith("clicked", scene.Click("375681378Store375681395"));
            Engine.Run(2f);
        }

        /// <summary>The card's loadout slot is tapped, then its upgrade button, which opens the card's info popup.</summary>
        static void OpenCardInfo(SceneBuilder scene, CardDefinition card)
        {
            // First throws when no CardContainer under the UI root shows this card, so the card
            // must be in a loadout slot on screen; the card is tapped before its upgrade button,
            // and one second lets the info popup open.
            CardContainer slot = scene.UIRootObject.GetComponentsInChildren<CardContainer>().First(c => c.CardDefinition == card);
            slot.TappedCard();
            slot.TappedUpgrade();
            Engine.Run(1f);
        }

        /// <summary>
        /// Traces XP across two upgrades: 0 + 10 from Ollie stays at level 1 (10 of 20), then + 15
        /// from Kickflip gives 25, and 25 − 20 leaves level 2 with 5 points; each upgrade costs 100
        /// Sparks.
        /// </summary>
        [Fact]
        public void CardsUpgradedFromTheirInfoPopupSpendCopiesAndCostAndTheirXPLevelsUpAndIsKept()
        {
            FrontEndTests.WithSaveFile(() =>
            {
                SceneBuilder scene = Boot();
                UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
                UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
                Engine.Run(1f);
                // The same XP model object is read again after each upgrade, so its level and
                // points change in place within one scene.
                XPLevelModel xp = XPManager.Instance.CurrentXPLevel;
                TrickCardDefinition ollie = Cards.GetAllTrickCards().First(c => c.name == "Trick_Ollie");
                TrickCardDefinition kickflip = Cards.GetAllTrickCards().First(c => c.name == "Trick_Kickflip");
                Cards.AddToInventory(ollie, true, 1);
                Cards.AddToInventory(kickflip, true, 1);
                // The starting Sparks are kept so the checks compare differences rather than
                // absolute balances.
                int sparks = Setting(Constants.kCurrencyKey_Sparks);

                // The common Ollie gives 10 XP of the 20 the next level needs.
                OpenCardInfo(scene, ollie);
                // DescribeScreen writes each element as "kind Name: text", so this matches the XP
                // reward label on Ollie's popup.
                Assert.Contains("label XPReward: 10XP", scene.DescribeScreen());
                Assert.StartsWith("clicked", scene.Click("UpgradeButton"));
                Engine.Run(1f);
                // The upgrade popup is on top right after the upgrade; the twelve seconds that
                // follow let it finish and hand back to the info popup.
                Assert.Contains("top screen: UpgradeCardPopup", scene.DescribeScreen());
                Assert.Equal(1, Cards.InventoryUpgradeLevel(ollie));
                // The two copies held after the AddToInventory call are all spent on reaching
                // level 1, leaving zero.
                Assert.Equal(0, Cards.UpgradeQuantity(ollie));
                Assert.Equal(sparks - 100, Setting(Constants.kCurrencyKey_Sparks));
                Assert.Equal(10, xp.XPPoints);
                Engine.Run(12f);
                // The popup shows the copies left against the next level's target.
                Assert.Contains("top screen: CardInfoPopup", scene.DescribeScreen());
                // The target shown comes from the level info for Ollie's rarity at level 1; the
                // Ollie check after the Mute popup fixes that same value at 4.
                Assert.Contains("label CardInfoPopupProgressLabel: 0 / " + Cards.GetCardLevelInfo(ollie.TrickRarity, 1).NextUpgradeTargetCards, scene.DescribeScreen());
                Assert.Equal(1, xp.XPLevel);
                Assert.StartsWith("clicked", scene.Click("CardInfoCloseButton"));

                // A maxed card's popup hides the progress; the popup then shown for Ollie, with no upgrade pending, shows it again.
                TrickCardDefinition mute = Cards.GetAllTrickCards().First(c => c.name == "Trick_Mute");
                // Setting Mute straight to its maximum level gives a maxed card without spending
                // copies or Sparks; the call must report success.
                Assert.True(Cards.TrySetCardInventoryUpgradeLevel(mute, Cards.GetMaxUpgradeLevel(mute)));
                OpenCardInfo(scene, mute);
                Assert.DoesNotContain("CardInfoPopupProgressLabel", scene.DescribeScreen());
                Assert.StartsWith("clicked", scene.Click("CardInfoCloseButton"));
                OpenCardInfo(scene, ollie);
                Assert.Contains("label CardInfoPopupProgressLabel: 0 / 4", scene.DescribeScreen());
                Assert.StartsWith("clicked", scene.Click("CardInfoCloseButton"));

                // The uncommon Kickflip's 15 XP reach level 2; the popup closed by two taps shows the level-up with 5 XP carried over.
                OpenCardInfo(scene, kickflip);
                Assert.StartsWith("clicked", scene.Click("UpgradeButton"));
                Engine.Run(1f);
                // Two taps on the skip button close the upgrade popup, and two frames are enough
                // for the level-up popup to be on top.
                Assert.StartsWith("clicked", scene.Click("UpgradeSkipButton"));
                Assert.StartsWith("clicked", scene.Click("UpgradeSkipButton"));
                Engine.Frames(2);
                Assert.Contains("top screen: LevelUpPopup", scene.DescribeScreen());
                Assert.Equal(2, xp.XPLevel);
                // 10 + 15 = 25 points, less the 20 needed for level 2, leaves 5.
                Assert.Equal(5, xp.XPPoints);
                Assert.Equal(1, Cards.InventoryUpgradeLevel(kickflip));
                // Two upgrades at 100 Sparks each: sparks − 200.
                Assert.Equal(sparks - 200, Setting(Constants.kCurrencyKey_Sparks));
                // Exceptions the engine caught during the test collect in Engine.Exceptions; any
                // at all fails it.
                Assert.Empty(Engine.Exceptions);
                // The save is written before the second Boot so the new scene reads the upgraded
                // state back from it.
                PlayerPrefs.Save();

                Boot();
                // The XP model is read again because the reference held before belongs to the
                // previous scene.
                xp = XPManager.Instance.CurrentXPLevel;
                Assert.Equal(2, xp.XPLevel);
                Assert.Equal(5, xp.XPPoints);
                Assert.Equal(1, Cards.InventoryUpgradeLevel(Cards.GetCardByName("Trick_Kickflip")));
            });
        }

        [Fact]
        public void AnUpgradeThePlayerCantAffordLeavesTheCardAndXPAsTheyWere()
        {
            SceneBuilder scene = Boot();
            UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
            UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
            Engine.Run(1f);
            TrickCardDefinition ollie = Cards.GetAllTrickCards().First(c => c.name == "Trick_Ollie");
            Cards.AddToInventory(ollie, true, 1);
            // The amount added is 50 minus the current balance, which may be negative: with 250
            // Sparks it adds −200, leaving 50, which is less than the 100 an upgrade costs.
            Cards.AddToInventory(Cards.GetCardByName(Constants.kCurrencyKey_Sparks), true, 50 - Setting(Constants.kCurrencyKey_Sparks));

            OpenCardInfo(scene, ollie);
            Assert.StartsWith("clicked", scene.Click("UpgradeButton"));
            Engine.Run(1f);
            Assert.Contains("top screen: CantAffordSparks", scene.DescribeScreen());
            Assert.Equal(0, Cards.InventoryUpgradeLevel(ollie));
            // The copies, level, balance and XP all keep their values: the refused upgrade spends
            // nothing.
            Assert.Equal(2, Cards.UpgradeQuantity(ollie));
            Assert.Equal(50, Setting(Constants.kCurrencyKey_Sparks));
            Assert.Equal(0, XPManager.Instance.CurrentXPLevel.XPPoints);
        }

        [Fact]
        public void CardsAreOpenedFromAPackAndLoadedOutIntoTheNextRun()
        {
            FrontEndTests.WithSaveFile(() =>
            {
                SceneBuilder scene = Boot();
                TrickCardDefinition kickflip = Cards.GetAllTrickCards().First(c => c.name == "Trick_Kickflip");

                // The loadout screen puts Kickflip in the air loadout's Up slot.
                SingletonMonoBehaviour<CardLoadoutController>.Instance.AssignTrickCardToLoadoutSlot(kickflip, CardLoadoutController.LoadoutSlot.Up);
                Assert.Equal(CardLoadoutController.LoadoutSlot.Up, SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardSlot(kickflip));

                // A pack bought for Sparks on the packs page is generated, added and revealed.
                int kickflips = Cards.UpgradeQuantity(kickflip);
                OpenStore(scene);
                // The pack's button is clicked, then the confirm button on the purchase screen,
                // each followed by a second for the screen to change.
                Assert.StartsWith("clicked", scene.Click("BuyButton#3"));
                Engine.Run(1f);
                Assert.StartsWith("clicked", scene.Click("PurchaseButton"));
                Engine.Run(1f);
                // The balance is checked as an absolute 100, so this relies on the Sparks that
                // WithSaveFile and Boot start with.
                Assert.Equal(100, Setting(Constants.kCurrencyKey_Sparks));
                Assert.Equal(kickflips + 1, Cards.UpgradeQuantity(kickflip));
                Assert.Contains("top screen: OpenCardPackScreen", scene.DescribeScreen());
                // Each tap on the pack area moves the reveal on; three seconds let the first card
                // show its quantity label.
                Assert.StartsWith("clicked", scene.Click("CardPackTapArea"));
                Engine.Run(3f);
                Assert.Contains("label CardQuantityLabel: x1", scene.DescribeScreen());
                // The dearer pack is more than the Sparks left.
                Assert.StartsWith("clicked", scene.Click("CardPackTapArea"));
                Engine.Run(1f);
                Assert.StartsWith("clicked", scene.Click("CardPackTapArea"));
                Engine.Run(1f);
                Assert.StartsWith("clicked", scene.Click("CardPackDoneButton"));
                Assert.StartsWith("clicked", scene.Click("BuyButton#4"));
                Engine.Run(1f);
                Assert.StartsWith("clicked", scene.Click("PurchaseButton"));
                Engine.Run(1f);
                // The dearer pack costs more than the 100 Sparks left, so the can't-afford screen
                // shows and the balance stays at 100.
                Assert.Contains("top screen: CantAffordSparks", scene.DescribeScreen());
                Assert.Equal(100, Setting(Constants.kCurrencyKey_Sparks));

                PlayerPrefs.Save();

                scene = Boot();
                // Kickflip is looked up again from the card manager of the new scene before its
                // slot is checked.
                kickflip = Cards.GetAllTrickCards().First(c => c.name == "Trick_Kickflip");
                Assert.Equal(CardLoadoutController.LoadoutSlot.Up, SingletonMonoBehaviour<CardLoadoutController>.Instance.GetCardSlot(kickflip));
                Assert.StartsWith("clicked", scene.Click("WelcomePlayButton"));
                Engine.Run(12f);
                Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
                // The trick list of the run holds a trick for Kickflip bound to the Up input,
                // which shows that the saved Up slot fed the run.
                Assert.Contains(SingletonMonoBehaviour<TrickController>.Instance.NormalTricks, t => t.CardDefinition == kickflip && t.InputTrigger == InputController.State.Up);
                Assert.Empty(Engine.Exceptions);
            });
        }

        [Fact]
        public void StoreShowsTodaysCardsSellsForKudosAndRefusesUnpaidMoney()
        {
            SceneBuilder scene = Boot();
            Assert.Contains(Store().StoreFrontCollection.StoreFronts, f => f.Name == "PACKS");

            // Today's featured cards are on show.
            OpenStore(scene);
            // The featured cards are checked through the clone names of the card template that
            // DescribeScreen lists as buttons.
            Assert.Contains("button TrickCardTemplate(Clone)#2 [", scene.DescribeScreen());

            // Kudos: a bonus card.
            Cards.AddToInventory(Cards.GetCardByName(Constants.kCurrencyKey_Kudos), true, 100 - Setting(Constants.kCurrencyKey_Kudos));
            bool paid = false;
            // The success callback must have run by the time Purchase returns, because paid is
            // checked with no Engine.Run between; the bonus card costs 5 Kudos, 100 → 95.
            Store().Purchase(Item("BonusCards", "BuyBonusCard_Common"), i => paid = true, i => Assert.Fail("failed"));
            Assert.True(paid);
            Assert.Equal(95, Setting(Constants.kCurrencyKey_Kudos));

            // Real money: the platform store answers unpaid, nothing is granted.
            bool failed = false;
            // The failure callback comes only after a second of simulated time; success fails the
            // test, and Kudos stays at 95.
            Store().Purchase(Item("Currency", "Kudos_Small"), i => Assert.Fail("paid"), i => failed = true);
            Engine.Run(1f);
            Assert.True(failed);
            Assert.Equal(95, Setting(Constants.kCurrencyKey_Kudos));

            bool? restored = null;
            // A restore that reports true must still grant nothing: Kudos stays at 95.
            SingletonMonoBehaviour<IAPManager>.Instance.Provider.RestorePurchases(ok => restored = ok);
            Engine.Run(1f);
            Assert.True(restored);
            Assert.Equal(95, Setting(Constants.kCurrencyKey_Kudos));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TicketsAreRegeneratedAndNoneLeftShowsThePopupThenPlaySpendsOne()
        {
            SceneBuilder scene = Boot();
            int max = TicketController.MaxTickets;
            // A freshly booted player starts with the maximum number of tickets.
            Assert.Equal(max, TicketController.Tickets);

            // The main menu's ticket display shows the count and the time to the next ticket.
            TicketController.Tickets = 0;
            UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
            UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
            Engine.Run(1f);
            // Only the beginning of the countdown text is matched, since it moves as the clock
            // runs.
            Assert.Contains("label TicketsLabel: 0/" + max + "\n  label TicketTimeLabel: 00:2", scene.DescribeScreen());
            // A day in the background, 24 × 3600 = 86400 seconds, must bring at least one ticket
            // back.
            Engine.Background(24 * 3600f);
            Engine.Run(1f);
            Assert.True(TicketController.Tickets > 0);

            TicketController.Tickets = 0;
            // The popup is given the Tickets_5 item's id before StartGame, so its buy button buys
            // that item.
            UISingletonScreen<NoTicketsPopup>.Instance.TicketStoreItemId = Item("Tickets", "Tickets_5").ItemId;
            // Passing true includes inactive children, so the panel is found even if it isn't
            // showing.
            CompetitionPanel panel = scene.UIRootObject.GetComponentsInChildren<CompetitionPanel>(true).First();
            panel.StartGame();
            Engine.Run(1f);
            Assert.Contains("NoTicketsPopup", scene.DescribeScreen());
            // With no tickets the game state stays FrontEndState; the popup is shown instead of a
            // run.
            Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
            // The refill bought for Sparks grants the store item's five tickets.
            int bought = Setting(jf.axu(375761413));
            Assert.StartsWith("clicked", scene.Click("BuyAllTicketsButton"));
            Engine.Run(1f);
            Assert.Equal(bought + 5, Setting(jf.axu(375761413)));
            // The close click's result isn't checked; the popup only needs to be out of the way.
            scene.Click("NoTicketsCloseButton");

            TicketController.Tickets = 2;
            panel.StartGame();
            Engine.Run(8f);
            // Starting with 2 tickets, the run spends one, leaving 1, and the state becomes
            // PlayLevelState.
            Assert.Equal(1, TicketController.Tickets);
            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
        }

        [Fact]
        public void TheServersAdvertSectorsPassTheirBlacklistsAndStartTheProvider()
        {
            Boot();
            // After Boot, the advert provider's singleton must exist and report itself enabled.
            BrivaRo.Adverts.FFHeyZap provider = BrivaRo.Adverts.FFHeyZap.Instance;
            Assert.NotNull(provider);
            Assert.True(provider.isEnabled());
        }

        [Fact]
        public void TodaysCompetitionQualifiesThenExpiresIntoTheNextOne()
        {
            SceneBuilder scene = Boot();
            CompetitionInstance today = CompetitionController.Instance.CurrentCompetition;
            Assert.Equal(CompetitionState.Qualifying, today.State);
            // The server time lies in the half-open range from the start time up to the end time
            // of today's competition.
            Assert.True(today.StartTimeUTC <= SelnoRelClient.SelnoRelTime.UtcNow && SelnoRelClient.SelnoRelTime.UtcNow < today.EndTimeUTC);
            today.SetStateCompeting();
            Assert.Equal(CompetitionState.Competing, today.State);

            // Backgrounding for the seconds left plus 60 moves the clock past the end: with 3600
            // seconds left it skips 3660.
            Engine.Background((float)(today.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow).TotalSeconds + 60f);
            Engine.Run(1f);
            Assert.True(CompetitionController.Instance.HasCurrentExpired());
            // HasCurrentExpired only reports; CheckForExpiredCompetition is the call after which
            // CurrentCompetition is the next one, with a new leaderboard id and state Qualifying.
            Assert.True(CompetitionController.Instance.CheckForExpiredCompetition());
            CompetitionInstance next = CompetitionController.Instance.CurrentCompetition;
            Assert.NotEqual(today.LeaderboardId, next.LeaderboardId);
            Assert.Equal(CompetitionState.Qualifying, next.State);
        }

        /// <summary>A run from the welcome screen that banks the given combo score, ended from the pause menu; the results page left up.</summary>
        internal static void RunToResults(SceneBuilder scene, float comboScore)
        {
            // The welcome screen's button is used when it is active, otherwise the menu's, so this
            // works both on a fresh boot and after a previous run's results.
            Assert.StartsWith("clicked", scene.Click(UISingletonScreen<WelcomeScreen>.Instance.IsScreenActive ? "WelcomePlayButton" : "PlayButton"));
            Engine.Run(12f);
            // A single trick with the given score, ended with EndCombo(false), banks that score
            // for the run before it is quit.
            ScoreController.Instance.AddTrick("Trick_5050", comboScore, 0);
            ScoreController.Instance.EndCombo(false);
            QuitRun(scene);
            // Ten seconds let the results page come up after the quit.
            Engine.Run(10f);
        }

        /// <summary>The run ended from the pause menu: the back button, Exit, then Yes.</summary>
        internal static void QuitRun(SceneBuilder scene)
        {
            // Output from the command runner goes to TextWriter.Null; the three commands must run
            // in this order, since Exit and Yes only appear after the back key opens the pause
            // menu.
            Commands commands = new Commands(scene, System.IO.TextWriter.Null);
            commands.Run("key Escape");
            commands.Run("click ExitButton");
            commands.Run("click YesButton");
        }

        [Fact]
        public void AQualifyingRunThatCompletesTheObjectivesGivesTheirRewardsAndTheCompetitionIsCompeting()
        {
            FrontEndTests.WithSaveFile(() =>
            {
                SceneBuilder scene = Boot();
                Assert.Equal(CompetitionState.Qualifying, CompetitionController.Instance.CurrentCompetition.State);
                int sparks = Setting(Constants.kCurrencyKey_Sparks);
                // Sums the copies of all common cards, so a rise of one shows that exactly one
                // common card was granted.
                Func<int> commonCards = () => Cards.GetAllTrickCards().Where(c => c.TrickRarity == eTrickRarity.Common).Sum(c => Cards.UpgradeQuantity(c));
                int commons = commonCards();

                // 6000 points complete Level B's objectives but stay below the 10000 of the bonus
                // objective checked later.
                RunToResults(scene, 6000f);
                string results = scene.DescribeScreen();
                Assert.Contains("top screen: ObjectiveResultsPage", results);
                // Level B's objectives give 100 Sparks and a common card.
                Assert.Equal(sparks + 100, Setting(Constants.kCurrencyKey_Sparks));
                Assert.Equal(commons + 1, commonCards());
                Assert.Equal(CompetitionState.Competing, CompetitionController.Instance.CurrentCompetition.State);
                // The competing table's leaderboard asks a player who is not signed in to log in.
                Assert.Contains("button LeaderboardLoginButton [Login]", results);
                Assert.StartsWith("clicked", scene.Click("ResultsContinueButton"));
                Engine.Run(6f);
                // Continuing from the results does not grant the rewards a second time: still
                // sparks + 100.
                Assert.Equal(sparks + 100, Setting(Constants.kCurrencyKey_Sparks));
                Assert.Empty(Engine.Exceptions);
                PlayerPrefs.Save();

                Boot();
                // The Competing state is kept across a restart.
                Assert.Equal(CompetitionState.Competing, CompetitionController.Instance.CurrentCompetition.State);
            });

            // A fresh player's run that also completes the bonus objective shows its banner once: the table pops no state it didn't push.
            SceneBuilder fresh = Boot();
            RunToResults(fresh, 12000f);
            Assert.Contains("label ObjectiveLabel: Score 10000 points", fresh.DescribeScreen());
            // Only InvalidOperationException is ruled out here, the error that popping a state
            // that was never pushed would raise.
            Assert.DoesNotContain(Engine.Exceptions, e => e is InvalidOperationException);
        }

        [Fact]
        public void ASignedInCompetingRunsScoreIsRankedAmongTheOthersAndItsTrophyCollectedAfterTheEnd()
        {
            SceneBuilder scene = Boot();
            CompetitionInstance today = CompetitionController.Instance.CurrentCompetition;
            today.SetStateCompeting();
            // Signing in before the runs lets their scores go to the leaderboard; two seconds let
            // the login finish.
            FacebookLoginManager.Singleton.Login(SingletonMonoBehaviour<GameController>.Instance.selnoRelter);
            Engine.Run(2f);

            // Offline, the leaderboard of the pause menu says so.
            Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", "1");
            try
            {
                Assert.StartsWith("clicked", scene.Click("WelcomePlayButton"));
                Engine.Run(12f);
                new Commands(scene, System.IO.TextWriter.Null).Run("key Escape");
                Engine.Run(1f);
                Assert.Contains("label LeaderboardNoInternetLabel: No internet connection.", scene.DescribeScreen());
            }
            finally
            {
                // Cleared in finally so a failed assertion doesn't leave later steps and tests
                // offline.
                Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", null);
            }
            // This first run banks no score; it is only quit, and its results are passed through.
            Assert.StartsWith("clicked", scene.Click("ExitButton"));
            Assert.StartsWith("clicked", scene.Click("YesButton"));
            Engine.Run(6f);
            Assert.StartsWith("clicked", scene.Click("ResultsContinueButton"));
            Engine.Run(8f);

            // The next run's score is submitted with its results and ranked among the server's players.
            RunToResults(scene, 3000f);
            long best;
            // The high score must exist and be at least the 3000 just banked.
            Assert.True(SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardHighScore(today.LeaderboardId, out best));
            Assert.True(best >= 3000);
            string results = scene.DescribeScreen();
            // The server's table holds another player named Ace; the player's own row pairs the
            // Facebook name with the best score formatted by UI.FormatScore.
            Assert.Contains("label PlayerName: Ace", results);
            Assert.Contains("label PlayerName: " + FacebookLoginManager.Singleton.facebookUsername + "\n  label PlayerScore: " + UI.FormatScore(best), results);
            Assert.StartsWith("clicked", scene.Click("ResultsContinueButton"));
            Engine.Run(8f);

            // Past the competition's end the sync collects the rank; the trophy is collected on the main menu.
            Engine.Background((float)(today.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow).TotalSeconds + 60f);
            // Twenty seconds let the sync past the end fetch the rank; the ContinueButton click's
            // result isn't checked.
            Engine.Run(20f);
            scene.Click("ContinueButton");
            Engine.Run(6f);
            Assert.Contains("top screen: TrophyCollectPopup", scene.DescribeScreen());
            LeaderboardController.ILeaderboardMeta meta = SingletonMonoBehaviour<LeaderboardController>.Instance.GetLeaderboardMeta(today.LeaderboardId);
            // The trophy card is found by name from the rank in the leaderboard meta, and it must
            // not be owned until Collect is pressed.
            CardDefinition trophy = Cards.GetCardByName(Cards.GetTrophyCardNameByRank(meta.TrophyRank));
            Assert.False(Cards.IsOwned(trophy));
            Assert.Contains("label TrophyRankName: Rank " + meta.TrophyRank + "\n", scene.DescribeScreen());
            Assert.StartsWith("clicked", scene.Click("CollectButton"));
            Assert.True(Cards.IsOwned(trophy));
            // Collecting the trophy moves on to the next competition, which starts out Qualifying.
            Assert.NotEqual(today.LeaderboardId, CompetitionController.Instance.CurrentCompetition.LeaderboardId);
            Assert.Equal(CompetitionState.Qualifying, CompetitionController.Instance.CurrentCompetition.State);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void FacebookLogsInSavesTheNameKeepsItOnTheNextStartAndDisconnects()
        {
            FrontEndTests.WithSaveFile(() =>
            {
                SceneBuilder scene = Boot();
                FacebookLoginManager fb = FacebookLoginManager.Singleton;
                // A sign-in the server refuses (in maintenance) takes the wait screen down and hands the failed request on.
                SelnoRelClient.Facebook.SignIn.ConnectFacebook failed = null;
                // The handler is kept in a variable so it can be removed after the failed login;
                // otherwise later logins would overwrite failed.
                FacebookLoginManager.FacebookLoginCompleteHandler onFailed = r => failed = r;
                fb.FacebookLoginComplete += onFailed;
                Environment.SetEnvironmentVariable("SELNOREL_MAINTENANCE", "active");
                try
                {
                    fb.Login(SingletonMonoBehaviour<GameController>.Instance.selnoRelter);
                    // Half a second is enough for the refused sign-in to come back with its error.
                    Engine.Run(0.5f);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SELNOREL_MAINTENANCE", null);
                }
                fb.FacebookLoginComplete -= onFailed;
                Assert.NotNull(failed);
                Assert.NotNull(failed.selnorelError);
                // The refused sign-in leaves the player signed out with no wait screen left up.
                Assert.False(fb.IsLoggedIn());
                Assert.DoesNotContain("WaitScreen", scene.DescribeScreen());

                bool complete = false;
                fb.FacebookLoginComplete += r => complete = true;
                fb.Login(SingletonMonoBehaviour<GameController>.Instance.selnoRelter);
                Engine.Run(2f);
                Assert.True(complete);
                Assert.True(fb.IsLoggedIn());
                Assert.DoesNotContain("WaitScreen", scene.DescribeScreen());
                string name;
                // The saved name is kept to compare with the one read after the reboot.
                Assert.True(Player.GetSetting(M.E("FacebookUsername"), out name));
                // The signed-in login leaves the wait screen's back button: a later sign-in, made offline and
                // cancelled with the back button, is cancelled once.
                int cancels = 0;
                fb.FacebookLoginCancelled += () => cancels++;
                Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", "1");
                try
                {
                    fb.Login(SingletonMonoBehaviour<GameController>.Instance.selnoRelter);
                    Engine.Run(1f);
                    Assert.Contains("WaitScreen", scene.DescribeScreen());
                    // The back key is sent while still offline, so it cancels the pending sign-in;
                    // the count must end at exactly 1.
                    new Commands(scene, System.IO.TextWriter.Null).Run("key Escape");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SELNOREL_OFFLINE", null);
                }
                Engine.Run(2f);
                Assert.Equal(1, cancels);
                PlayerPrefs.Save();

                scene = Boot();
                fb = FacebookLoginManager.Singleton;
                // After the reboot the account, the saved name and the signed-in state must all be
                // restored.
                Assert.True(fb.HasFacebookAccount());
                string restoredName;
                Assert.True(Player.GetSetting(M.E("FacebookUsername"), out restoredName));
                Assert.Equal(name, restoredName);
                Assert.True(fb.IsLoggedIn());
                // The restored login is handed on to the game, which asks the server for its bulletins.
                Assert.Equal("sale-1", PushSaleMgr.Instance.activeSale.Identifier);

                bool? disconnected = null;
                // The disconnect reports through its callback after two seconds; it must leave
                // neither a login nor an account.
                fb.DisconnectFacebook(SingletonMonoBehaviour<GameController>.Instance.selnoRelter, d => disconnected = d);
                Engine.Run(2f);
                Assert.True(disconnected);
                Assert.False(fb.IsLoggedIn());
                Assert.False(fb.HasFacebookAccount());
                Assert.Empty(Engine.Exceptions);
                PlayerPrefs.Save();

                Boot();
                // After a reboot the player stays signed out, so the disconnect was saved.
                Assert.False(FacebookLoginManager.Singleton.IsLoggedIn());
            });
        }

        [Fact]
        public void BulletinsAreFetchedAndAPushSaleSavedAndShown()
        {
            SceneBuilder scene = Boot();
            Assert.Equal("sale-1", SingletonMonoBehaviour<PushSaleMgr>.Instance.activeSale.Identifier);
            string saved;
            // The sale is also written to the player's settings under "ActiveSale", and exactly
            // one gift is listed.
            Assert.True(Player.GetSetting("ActiveSale", out saved));
            Assert.Single(SingletonMonoBehaviour<BulletinManager>.Instance.giftList);

            // The server's message rules hold the sale back on a first visit to the competition
            // page; the loadout page shows it.
            UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
            UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
            Engine.Run(2f);
            // On the first page shown, the NewContent panel must be absent; opening the air
            // loadout page puts it on top.
            Assert.DoesNotContain("panel NewContent", scene.DescribeScreen());
            Assert.StartsWith("clicked", scene.Click("375681378AirLoadout375681395"));
            Engine.Run(3f);
            Assert.Contains("top screen: NewContent", scene.DescribeScreen());
        }

        [Fact]
        public void FeaturedCardsAreSoldThroughTheirPurchaseScreen()
        {
            SceneBuilder scene = Boot();
            OpenStore(scene);
            // Kudos is set to exactly 100, so one card at 5 Kudos leaves 95.
            Cards.AddToInventory(Cards.GetCardByName(Constants.kCurrencyKey_Kudos), true, 100 - Setting(Constants.kCurrencyKey_Kudos));

            // The first featured tile's buy button opens the purchase screen for that card.
            Assert.StartsWith("clicked", scene.Click("BuyButton"));
            Engine.Run(1f);
            string screen = scene.DescribeScreen();
            Assert.Contains("panel FeaturedCardPurchase", screen);
            // The title is cut out between the label's prefix and the next newline: "label
            // FeaturedCardTitle: Trick_Ollie\n" gives "Trick_Ollie", which is looked up as a card
            // name.
            int at = screen.IndexOf("label FeaturedCardTitle: ") + "label FeaturedCardTitle: ".Length;
            CardDefinition card = Cards.GetCardByName(screen.Substring(at, screen.IndexOf('\n', at) - at));
            int owned = Cards.UpgradeQuantity(card);
            Assert.StartsWith("clicked", scene.Click("FeaturedBuyOneButton"));
            Engine.Run(1f);
            Assert.Equal(95, Setting(Constants.kCurrencyKey_Kudos));
            // The card and the slot's count are added once the success message is closed.
            Assert.StartsWith("clicked", scene.Click("TickButton"));
            Engine.Run(1f);
            Assert.Equal(1, Setting("FeaturedCardCount_0"));
            Assert.Equal(owned + 1, Cards.UpgradeQuantity(card));
            // The card appears once in the inventory list however many copies are held.
            Assert.Single(Cards.GetInventoryTrickCards(), c => c.Name == card.Name);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
