/*
 * Runs one simulated playthrough end to end: a qualifying run, then a run that collects sparks and
 * is quit partway, then a third run. It checks that the sparks shown on the HUD are saved to the
 * "xp sparks" setting when the run is quit, and that the next run's HUD count starts from that
 * saved total.
 */
using Competitions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PickupTests
    {
        /// <summary>
        /// Takes the text after "label SparksLabel: " up to the next newline in the screen dump and
        /// parses it as an integer. With AllowThousands, a label reading "1,250" parses to 1250.
        /// </summary>
        static int HudSparks(SceneBuilder scene)
        {
            string screen = scene.DescribeScreen();
            int at = screen.IndexOf("label SparksLabel: ") + "label SparksLabel: ".Length;
            return int.Parse(screen.Substring(at, screen.IndexOf('\n', at) - at).Trim(), System.Globalization.NumberStyles.AllowThousands);
        }

        [Fact]
        public void SparksPickedUpWhileCompetingAreBankedAndTheNextRunCountsOnFromThem()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            // The qualifying run completes the objectives and picks up no sparks.
            MetaGameTests.RunToResults(scene, 6000f);
            Assert.Equal(CompetitionState.Competing, CompetitionController.Instance.CurrentCompetition.State);
            // GetSetting returns false here because no spark total has been saved yet after a run
            // that picked up none.
            Assert.False(User.Instance.GetSetting("xp sparks", out int banked));
            scene.Click("ResultsContinueButton");
            Engine.Run(8f);

            Assert.StartsWith("clicked", scene.Click("PlayButton"));
            Engine.Run(24f);
            // A bail has to end before the run can be paused.
            while (!(scene.Game.GetTopGameState() is GameStates.PlayLevelState))
                Engine.Run(0.5f);
            // The HUD is read only once the loop above finds PlayLevelState on top of the state
            // stack, so the count is taken from the running level.
            int sparks = HudSparks(scene);
            Assert.True(sparks > 0);
            MetaGameTests.QuitRun(scene);
            Engine.Run(10f);
            User.Instance.GetSetting("xp sparks", out banked);
            Assert.Equal(sparks, banked);
            scene.Click("ResultsContinueButton");
            Engine.Run(8f);

            // The next run, with every objective already complete, starts its count from the bank.
            Assert.StartsWith("clicked", scene.Click("PlayButton"));
            Engine.Run(4f);
            // The HUD should show the saved total plus whatever UI.m_Sparks holds for the new run.
            Assert.Equal(banked + (int)UI.Instance.m_Sparks, HudSparks(scene));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
