using GameStates;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootAndRunTests
    {
        [Fact]
        public void FreshPlayerBootsThroughTheLoadJobToTheWelcomeScreen()
        {
            SceneBuilder scene = SceneBuilder.Build();
            // 12 s of engine time covers the boot load job up to the welcome screen.
            Engine.Run(12f);

            Assert.IsType<FrontEndState>(scene.Game.GetTopGameState());
            Assert.Contains("top screen: WelcomeScreen", scene.DescribeScreen());
            Assert.NotNull(Competitions.CompetitionController.Instance.CurrentCompetition);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PlayRunsTheIntroThenTheTimedRunWhichPausesAndResumes()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            // Click's text starts with "clicked" only when it found and pressed the button.
            Assert.StartsWith("clicked", scene.Click("WelcomePlayButton"));
            // The intro screen comes after 2 s, the objective after 2 more, and the run itself
            // after the 8 that follow.
            Engine.Run(2f);
            Assert.Contains("top screen: CameraObjectiveIntroScreen", scene.DescribeScreen());
            Engine.Run(2f);
            Assert.Contains("ObjectiveLabel: Score 1500 in one combo", scene.DescribeScreen());
            Engine.Run(8f);

            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
            Assert.True(PlayerController.Instance.gameObject.activeSelf);
            // The HUD names the first unfinished objective, and its text's pulse has settled.
            UILabel mission = UnityEngine.Object.FindObjectOfType<UIMissionTextHUD>().GetComponentInChildren<UILabel>();
            Assert.Equal("Score 5000 points", mission.text);
            Assert.Equal(Vector3.one, mission.transform.localScale);
            Assert.Contains("button PauseButton", scene.DescribeScreen());
            // The key is held for one frame and released, then two frames let the pause take
            // effect.
            Input.HostKeyDown(KeyCode.Escape);
            Engine.Frame();
            Input.HostKeyUp(KeyCode.Escape);
            Engine.Frames(2);
            Assert.IsType<PauseState>(scene.Game.GetTopGameState());
            // Pausing stops game time; resuming must restore it to 1.
            Assert.Equal(0f, Time.timeScale);
            scene.Click("ResumeButton");
            Engine.Run(1f);
            Assert.IsType<PlayLevelState>(scene.Game.GetTopGameState());
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
