// Stand-in for Google Play Games' QuestManager: a game service that defines no quests; each call answers at once.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Quests;

public class QuestManager
{
    /// <summary>The answer to a fetch of one quest.</summary>
    public class FetchResponse
    {
        public NativeTypes.FetchStatus Status;
        public NativeQuest Quest;
    }

    /// <summary>The answer to a fetch of the quests in some states.</summary>
    public class FetchMatchingResponse
    {
        public NativeTypes.FetchStatus Status;
        public List<IQuest> Quests = new List<IQuest>();
    }

    /// <summary>How the quest screen closed, with the quest to accept or the milestone to claim.</summary>
    public class QuestUiResponse
    {
        public NativeTypes.UiStatus Status;
        public NativeQuest Quest;
        public NativeQuestMilestone Milestone;
    }

    /// <summary>The answer to accepting a quest.</summary>
    public class AcceptResponse
    {
        public NativeTypes.AcceptStatus Status;
        public NativeQuest Quest;
    }

    /// <summary>The answer to claiming a milestone.</summary>
    public class ClaimMilestoneResponse
    {
        public NativeTypes.ClaimMilestoneStatus Status;
        public NativeQuest Quest;
        public NativeQuestMilestone Milestone;
    }

    /// <summary>No quest has that id.</summary>
    public void Fetch(NativeTypes.DataSource source, string questId, Action<FetchResponse> callback)
    {
        callback(new FetchResponse { Status = NativeTypes.FetchStatus.ERROR_INTERNAL });
    }

    /// <summary>No quest is in any state, so the list is empty.</summary>
    public void FetchMatchingState(NativeTypes.DataSource source, int flags, Action<FetchMatchingResponse> callback)
    {
        callback(new FetchMatchingResponse { Status = NativeTypes.FetchStatus.VALID });
    }

    /// <summary>There is nothing to show, so the quest screen closes as if the player closed it.</summary>
    public void ShowAllQuestsUI(Action<QuestUiResponse> callback)
    {
        callback(new QuestUiResponse { Status = NativeTypes.UiStatus.ERROR_CANCELED });
    }

    public void ShowSpecificQuestUI(NativeQuest quest, Action<QuestUiResponse> callback)
    {
        callback(new QuestUiResponse { Status = NativeTypes.UiStatus.ERROR_CANCELED });
    }

    public void Accept(NativeQuest quest, Action<AcceptResponse> callback)
    {
        callback(new AcceptResponse { Status = NativeTypes.AcceptStatus.ERROR_QUEST_NO_LONGER_AVAILABLE });
    }

    public void ClaimMilestone(NativeQuestMilestone milestone, Action<ClaimMilestoneResponse> callback)
    {
        callback(new ClaimMilestoneResponse { Status = NativeTypes.ClaimMilestoneStatus.ERROR_MILESTONE_CLAIM_FAILED });
    }
}
