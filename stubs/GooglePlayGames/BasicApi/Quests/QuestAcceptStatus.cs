// Stand-in for Google Play Games' QuestAcceptStatus: how accepting a quest ended.
namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestAcceptStatus
    {
        Success,
        BadInput,
        InternalError,
        NotAuthorized,
        Timeout,
        QuestNoLongerAvailable,
        QuestNotStarted
    }
}
