// Stand-in for Google Play Games' IQuest: a quest of the game service.
namespace GooglePlayGames.BasicApi.Quests
{
    public interface IQuest
    {
        string Id { get; }
    }
}
