// Stand-in for Google Play Games' NativeQuestMilestone (obfuscated as du): a milestone that came from the game service.
using GooglePlayGames.BasicApi.Quests;

public class du : IQuestMilestone
{
    public du(string id, string questId)
    {
        Id = id;
        QuestId = questId;
    }

    public string Id { get; private set; }

    public string QuestId { get; private set; }
}
