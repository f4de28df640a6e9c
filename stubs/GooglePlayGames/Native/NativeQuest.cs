// Stand-in for Google Play Games' NativeQuest (obfuscated as cd): a quest that came from the game service.
using GooglePlayGames.BasicApi.Quests;

public class cd : IQuest
{
    public cd(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}
