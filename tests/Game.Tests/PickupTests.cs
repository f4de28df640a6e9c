using Competitions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PickupTests
    {
        [Fact]
        public void SparksAlongTheTrackAreCollectedWhileCompeting()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            CompetitionController.Instance.CurrentCompetition.SetStateCompeting();
            scene.Click("WelcomePlayButton");
            Engine.Run(24f);

            string screen = scene.DescribeScreen();
            int at = screen.IndexOf("label SparksLabel: ") + "label SparksLabel: ".Length;
            int sparks = int.Parse(screen.Substring(at, screen.IndexOf('\n', at) - at).Trim(), System.Globalization.NumberStyles.AllowThousands);
            Assert.True(sparks > 0, screen);
        }
    }
}
