using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Quests;

internal sealed partial class QuestsClient
{
    private sealed partial class AcceptContext
    {
        internal void OnAcceptResponse(QuestManager.AcceptResponse response)
        {
            // Only VALID counts as success. Any other status is converted and passed on with a
            // null quest.
            if (response.Status == NativeTypes.AcceptStatus.VALID)
            {
                callback(QuestAcceptStatus.Success, response.Quest);
            }
            else
            {
                callback(AsQuestAcceptStatus(response.Status), null);
            }
        }
    }

    private sealed partial class ClaimMilestoneContext
    {
        internal void OnClaimMilestoneResponse(QuestManager.ClaimMilestoneResponse response)
        {
            // On failure both the quest and the milestone are null.
            if (response.Status == NativeTypes.ClaimMilestoneStatus.VALID)
            {
                callback(QuestClaimMilestoneStatus.Success, response.Quest, response.Milestone);
            }
            else
            {
                callback(AsQuestClaimMilestoneStatus(response.Status), null, null);
            }
        }
    }

    private sealed partial class FetchContext
    {
        internal void OnFetchResponse(QuestManager.FetchResponse response)
        {
            // Stale cached data still counts as success.
            if (response.Status == NativeTypes.FetchStatus.VALID || response.Status == NativeTypes.FetchStatus.VALID_BUT_STALE)
            {
                callback(ResponseStatus.Success, response.Quest);
            }
            else
            {
                callback(ConversionUtils.ConvertResponseStatus(response.Status), null);
            }
        }
    }

    private sealed partial class QuestUiContext
    {
        /// <summary>
        /// A successful screen hands back either a quest the player chose to accept or a milestone
        /// to claim.
        /// </summary>
        internal void OnQuestUiResponse(QuestManager.QuestUiResponse response)
        {
            // Any non-VALID UI status is converted, with no quest or milestone.
            if (response.Status != NativeTypes.UiStatus.VALID)
            {
                callback(AsQuestUiResult(response.Status), null, null);
            }
            else if (response.Quest != null)
            {
                callback(QuestUiResult.UserRequestsQuestAcceptance, response.Quest, null);
            }
            else if (response.Milestone != null)
            {
                callback(QuestUiResult.UserRequestsMilestoneClaiming, null, response.Milestone);
            }
            else
            {
                callback(QuestUiResult.InternalError, null, null);
            }
        }
    }

    private sealed partial class FetchMatchingContext
    {
        internal void OnFetchMatchingResponse(QuestManager.FetchMatchingResponse response)
        {
            // As with a single fetch, stale results still count as success.
            if (response.Status == NativeTypes.FetchStatus.VALID || response.Status == NativeTypes.FetchStatus.VALID_BUT_STALE)
            {
                callback(ResponseStatus.Success, response.Quests);
            }
            else
            {
                callback(ConversionUtils.ConvertResponseStatus(response.Status), null);
            }
        }
    }
}
