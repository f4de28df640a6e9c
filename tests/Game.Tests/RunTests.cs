using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaRo.DesignPatterns.ServiceLocators;
using GameStates;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunTests
    {
        /// <summary>
        /// Waits out start-up, presses Play, then waits until the run is in play.
        /// </summary>
        private static SceneBuilder StartRun()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            scene.Click("WelcomePlayButton");
            Engine.Run(12f);
            return scene;
        }


        private static LevelObjectives.LevelObjectiveMgr Objectives
        {
            get { return ServiceLocator.Instance.GetService<LevelObjectives.LevelObjectiveMgr>(); }
        }

        [Fact]
        public void RideRunsAlongTheLevelTrackBailsOnTheBarrierAndRespawns()
        {
            SceneBuilder scene = StartRun();
            PlayerController player = PlayerController.Instance;
            float start = player.DistanceUnscaled;
            Assert.Equal(PlayerController.eState.Running, player.MiderelState);

            float bailZ = 0f;
            // At most 100 steps of 0.1 s, or 10 s of game time. bailZ holds the rider's z at the
            // last step, when the bail began.
            for (int i = 0; i < 100 && !(scene.Game.GetTopGameState() is BailState); i++)
            {
                Engine.Run(0.1f);
                bailZ = player.m_MiderelTransformRoot.position.z;
            }
            Assert.IsType<BailState>(scene.Game.GetTopGameState());
            Assert.Equal(PlayerController.eState.Damaged, player.MiderelState);
            // The rider covered more than 20 m before the barrier.
            Assert.True(player.DistanceUnscaled > start + 20f);

            // After the bail the rider respawns behind the point of the bail, so z is smaller than
            // bailZ.
            Engine.Run(4f);
            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
            Assert.Equal(PlayerController.eState.Running, player.MiderelState);
            Assert.True(player.m_MiderelTransformRoot.position.z < bailZ);
        }

        [Fact]
        public void TrackLaysTheLevelsLaneItemsAsNodesAlongTheSplinesWithTheirViews()
        {
            SceneBuilder scene = StartRun();
            TrackBuilder builder = scene.Game.TrackController.TrackBuilder;

            // Piece names carry a suffix after ':'. Only the part before it is compared.
            Assert.Equal(new[] { "Street", "StreetLong", "Street" }, builder.activeTracks.ConvertAll(n => n.name.Split(':')[0]).ToArray());
            Assert.Contains(builder.currentNode, builder.activeTracks);
            PickupPathTrackView[] paths = UnityEngine.Object.FindObjectsOfType<PickupPathTrackView>();
            Assert.NotEmpty(paths);
            // Pickup paths sit on the three lanes at x = -2, 0 and 2.
            Assert.All(paths, v => Assert.Contains(v.transform.position.x, new[] { -2f, 0f, 2f }));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TrackObjectTrackView>(), v => v.transform.position.x == 5f && v.transform.position.z > 60f);
        }

        [Fact]
        public void HoldThenSwipeStartsTheLoadoutsAirTrickAndScoresIt()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            scene.Click("WelcomePlayButton");
            Engine.Run(11f);
            string added = null;
            ScoreController.Instance.OnTrickAdded += (name, points, style, card) => added = name + " " + points;
            Commands commands = new Commands(scene, TextWriter.Null);

            // A 0.6 s hold, then the swipe picks the loadout's air trick.
            commands.Run("hold 0.6");
            commands.Run("swipe left");

            Assert.Equal("Kickflip 165", added);
            Assert.Equal(TrickData.TrickType.Air, TrickController.Instance.ActiveTrick.TrickData.Type);
            // Once the kickflip passes its block point, before its animation ends, the next swipe
            // starts another trick.
            Engine.Frames(12);
            commands.Run("swipe right");
            Assert.Equal("Tre Flip 240", added);
        }

        [Fact]
        public void JumpOntoTheRailGrindsASwipeSwitchesToTheLoadoutsGrindTrickFillingTheSignatureBarAndTheSignatureTrickEmptiesIt()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            scene.Click("WelcomePlayButton");
            Engine.Run(8f);
            List<string> added = new List<string>();
            ScoreController.Instance.OnTrickAdded += (name, points, style, card) => added.Add(name);
            bool completed = false;
            scene.SignatureTricks.OnSignatureCompleted += () => completed = true;
            Commands commands = new Commands(scene, TextWriter.Null);

            // The tap jumps onto the rail, and two seconds of grinding follow.
            commands.Run("tap");
            Engine.Run(2f);
            Assert.Equal(new[] { "5050" }, added);
            // The grind's 50 points on landing on the rail count as well as its points a metre.
            Assert.Contains("bar SignatureBar: 0.82", scene.DescribeScreen());
            // The signature card (the grind loadout's Right) fails until the bar is full.
            commands.Run("swipe right");
            // The failed signature swipe leaves the grind already running.
            Assert.Equal("Trick_5050", TrickController.Instance.ActiveTrick.CardDefinition.Name);
            // The left card is the Nose Grind, and its grinding tops the bar up to 1.00.
            commands.Run("swipe left");
            Engine.Run(0.5f);
            Assert.Equal(new[] { "5050", "Nose Grind" }, added);
            Assert.Contains("bar SignatureBar: 1.00", scene.DescribeScreen());

            // With the bar full the signature trick starts, the completion event fires and the bar
            // empties.
            commands.Run("swipe right");
            Assert.Equal("Trick_BacksideTailslide", TrickController.Instance.ActiveTrick.CardDefinition.Name);
            Assert.True(completed);
            Assert.Contains("bar SignatureBar: 0.00", scene.DescribeScreen());
            Engine.Run(2.5f);
            Assert.Equal(new[] { "5050", "Nose Grind", "Backside Tailslide" }, added);
            Assert.True(ScoreController.Instance.Score > 0);
        }

        [Fact]
        public void LevelObjectivesLoadProgressFromABankedComboAndComplete()
        {
            SceneBuilder scene = StartRun();
            IList<LevelObjectives.LevelObjectiveInstance> loaded = Objectives.GetLoadedObjectives();
            Assert.Equal(new[] { "ScorePoints_B.objective", "ComboScore_B.objective", "BonusScore_B.objective" }, loaded.Select(o => o.Definition.name).ToArray());
            Assert.Equal(0, Objectives.GetCompletedObjectiveCount());
            int completed = 0;
            Objectives.OnObjectiveCompleted += (o, fromUser) => completed++;

            // One banked 6000-point trick completes two of the three loaded objectives.
            ScoreController.Instance.AddTrick("Trick_5050", 6000f, 0);
            ScoreController.Instance.EndCombo(false);
            Engine.Run(0.5f);

            Assert.Equal(2, completed);
            Assert.Equal(2, Objectives.GetCompletedObjectiveCount());
            Assert.Contains("[Complete]", scene.DescribeScreen());
        }

        [Fact]
        public void OwnedScoreMultiplierIsLoadedAndRepeatedTricksFallOff()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            // Set before Play so the run starts with a multiplier of 3.
            User.Instance.SetSetting(LiveTitleSettings.ST_OWNED_SCORE_MULTIPLIER, 3);
            scene.Click("WelcomePlayButton");
            Engine.Run(12f);
            ScoreController score = ScoreController.Instance;
            Assert.Equal(3, score.CurrentScoreMultiplier);

            int banked = 0;
            score.WillFinaliseCombo += (length, comboScore) => banked = comboScore;

            // Two of one trick in a combo: the second falls off (0.84 of 100), all times 3, times
            // the combo length of 2.
            score.EndCombo(false);
            score.AddTrick("Trick_5050", 100f, 0);
            score.AddTrick("Trick_5050", 100f, 0);
            score.EndCombo(false);
            // The bounds run from 184 * 3 * 2 = 1104 up to just under 200 * 3 * 2 = 1200. The
            // falloff must be applied, and it must be no harsher than 0.84.
            Assert.InRange(banked, (100 + 84) * 3 * 2, (100 + 100) * 3 * 2 - 1);
        }

        [Fact]
        public void ACompetingRunsResultsListTheObjectivesAndContinueReturnsToTheMenu()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            // A competing run is what makes the results list its objectives.
            Competitions.CompetitionController.Instance.CurrentCompetition.SetStateCompeting();
            scene.Click("WelcomePlayButton");
            Engine.Run(12f);
            MetaGameTests.QuitRun(scene);
            Engine.Run(4f);
            Assert.Contains("label ObjectiveLabel: Score 5000 points", scene.DescribeScreen());

            scene.Click("ResultsContinueButton");
            Engine.Run(6f);
            Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
        }

        [Fact]
        public void APerkCardFromABoughtPackActsInTheNextRun()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            Commands commands = new Commands(scene, TextWriter.Null);
            // The same grind in each run: a tap onto the rail, then the combo banked.
            commands.Run("click WelcomePlayButton");
            Engine.Run(8f);
            commands.Run("tap");
            Engine.Run(5f);
            long without = ScoreController.Instance.Score;

            // Quit to the results and the menu, then buy a pack in the store and open it.
            foreach (string line in new[] { "key Escape", "click ExitButton", "click YesButton", "wait 4", "click ResultsContinueButton", "wait 6", "click 375681378Store375681395", "wait 2", "click BuyButton#3", "wait 1", "click PurchaseButton", "wait 2", "click CardPackTapArea", "wait 2", "click CardPackTapArea", "wait 2" })
            {
                commands.Run(line);
            }
            Assert.Contains("label Title: Born to Grind", scene.DescribeScreen());
            foreach (string line in new[] { "click CardPackTapArea", "wait 2", "click CardPackDoneButton", "click PlayButton", "wait 7.6", "tap", "wait 5" })
            {
                commands.Run(line);
            }
            // The same grind scores exactly 100 more with the perk card. The run must also raise
            // no exceptions.
            Assert.Equal(without + 100, ScoreController.Instance.Score);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PauseQuitsTheRunToResultsThenTheMainMenuAndBackgroundPausesTheRun()
        {
            SceneBuilder scene = StartRun();
            // Returning from the background leaves the run under the pause screen.
            Engine.Background(5f);
            Engine.Frames(2);
            Assert.IsType<PauseState>(scene.Game.GetTopGameState());
            scene.Click("ResumeButton");
            Engine.Run(1f);
            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());

            // Key down and key up fall in separate frames, as in a real press.
            Input.HostKeyDown(KeyCode.Escape);
            Engine.Frame();
            Input.HostKeyUp(KeyCode.Escape);
            Engine.Frames(2);
            Assert.IsType<PauseState>(scene.Game.GetTopGameState());
            // Click answers "clicked" only when the button was found and pressed.
            Assert.StartsWith("clicked", scene.Click("ExitButton"));
            Engine.Frames(2);
            Assert.StartsWith("clicked", scene.Click("YesButton"));
            Engine.Run(3f);
            Assert.IsType<LevelResultState>(scene.Game.GetTopGameState());

            // The bonus tile is revealed and its banner ends the table's flow before Continue leaves.
            Engine.Run(2f);
            scene.Click("ResultsContinueButton");
            Engine.Run(6f);
            Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
            Assert.Contains("top screen: SwipeMainMenu", scene.DescribeScreen());
            Assert.True(scene.Game.IsFTUXComplete());
        }

        [Fact]
        public void ThePlayerIsInTheTracksZoneAndARunEndedThereLeavesItWithNoStrayExit()
        {
            SceneBuilder scene = StartRun();
            // The Plaza zone covers the StreetLong piece, 60 m to 150 m.
            Engine.Run(1.5f);
            Assert.True(scene.Player.ZoneDetector.IsZoneActive("Plaza"));

            List<string> errors = new List<string>();
            Application.LogCallback record = (message, trace, type) => errors.Add(message);
            Application.logMessageReceived += record;
            MetaGameTests.QuitRun(scene);
            Engine.Run(4f);
            // Detached before the asserts, so only the quit's messages are checked.
            Application.logMessageReceived -= record;

            Assert.IsType<LevelResultState>(scene.Game.GetTopGameState());
            Assert.False(scene.Player.ZoneDetector.IsZoneActive("Plaza"));
            // Leaving the zone on quit must not log a zone collider error.
            Assert.DoesNotContain(errors, e => e.StartsWith("Zone collider"));
        }
    }
}
