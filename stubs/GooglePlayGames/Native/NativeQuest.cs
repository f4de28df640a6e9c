// Stand-in for Google Play Games' NativeQuest: a quest that came from the game service.
using GooglePlayGames.BasicApi.Quests;

public class NativeQuest : IQuest
{
    public NativeQuest(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}
