// Stand-in for Google Play Games' IQuestMilestone: a step of a quest whose reward can be claimed.
namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuestMilestone
    {
        string Id { get; }

        string QuestId { get; }
    }
}
