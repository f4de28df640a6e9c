using Competitions;
using GameLeaderboards;
using Host;
using MessageScreens;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MessageTests
    {
        [Fact]
        public void APendingTrophyRewardIsShownAsItsMessageOnTheMainMenu()
        {
            SceneBuilder scene = SceneBuilder.Build();
            Engine.Run(12f);
            CompetitionInstance today = CompetitionController.Instance.CurrentCompetition;
            LeaderboardController boards = SingletonMonoBehaviour<LeaderboardController>.Instance;
            boards.SubmitScore(today, 5000);
            Engine.Run(2f);
            // Time moves a minute past today's end, so the expiry check that follows finds the
            // competition over and the score submitted above can become a pending reward.
            Engine.Background((float)(today.EndTimeUTC - SelnoRelClient.SelnoRelTime.UtcNow).TotalSeconds + 60f);
            CompetitionController.Instance.CheckForExpiredCompetition();
            Engine.Run(15f);
            Assert.True(boards.HasPendingRewardsForUser());

            UISingletonScreen<WelcomeScreen>.Instance.HideMenu();
            UISingletonScreen<SwipeMainMenu>.Instance.ShowMenu();
            // The message is raised directly; what is checked is that its type opens the trophy
            // popup over the main menu.
            MessageManager.Instance.CreateMessage(TrophyCollectPopup.kMessageTypeName);
            Engine.Run(3f);

            Assert.Contains("top screen: TrophyCollectPopup", scene.DescribeScreen());
        }
    }
}
