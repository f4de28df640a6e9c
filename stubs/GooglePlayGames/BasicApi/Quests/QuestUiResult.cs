// Stand-in for Google Play Games' QuestUiResult: how the quest screen was closed.
namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestUiResult
    {
        UserRequestsQuestAcceptance,
        UserRequestsMilestoneClaiming,
        BadInput,
        InternalError,
        UserCanceled,
        NotAuthorized,
        VersionUpdateRequired,
        Timeout,
        UiBusy
    }
}
