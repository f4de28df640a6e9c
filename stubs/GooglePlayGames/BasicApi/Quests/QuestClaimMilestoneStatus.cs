// Stand-in for Google Play Games' QuestClaimMilestoneStatus: how claiming a milestone ended.
namespace GooglePlayGames.BasicApi.Quests
{
    public enum QuestClaimMilestoneStatus
    {
        Success,
        BadInput,
        InternalError,
        NotAuthorized,
        Timeout,
        MilestoneAlreadyClaimed,
        MilestoneClaimFailed
    }
}
