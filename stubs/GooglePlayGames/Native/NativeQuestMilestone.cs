// Stand-in for Google Play Games' NativeQuestMilestone: a milestone that came from the game service.
using GooglePlayGames.BasicApi.Quests;

public class NativeQuestMilestone : IQuestMilestone
{
    public NativeQuestMilestone(string id, string questId)
    {
        Id = id;
        QuestId = questId;
    }

    public string Id { get; private set; }

    public string QuestId { get; private set; }
}
