// Stand-in for Google Play Games' QuestManager (obfuscated as an): a game service that defines no quests; each call answers at once.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Quests;

public class an
{
    /// <summary>The answer to a fetch of one quest.</summary>
    public class at
    {
        public NativeTypes.FetchStatus Status;
        public NativeQuest Quest;
    }

    /// <summary>The answer to a fetch of the quests in some states.</summary>
    public class aq
    {
        public NativeTypes.FetchStatus Status;
        public List<IQuest> Quests = new List<IQuest>();
    }

    /// <summary>How the quest screen closed, with the quest to accept or the milestone to claim.</summary>
    public class ar
    {
        public NativeTypes.UiStatus Status;
        public NativeQuest Quest;
        public NativeQuestMilestone Milestone;
    }

    /// <summary>The answer to accepting a quest.</summary>
    public class ao
    {
        public NativeTypes.AcceptStatus Status;
        public NativeQuest Quest;
    }

    /// <summary>The answer to claiming a milestone.</summary>
    public class ap
    {
        public NativeTypes.ClaimMilestoneStatus Status;
        public NativeQuest Quest;
        public NativeQuestMilestone Milestone;
    }

    /// <summary>No quest has that id.</summary>
    public void afx(NativeTypes.DataSource source, string questId, Action<at> callback)
    {
        callback(new at { Status = NativeTypes.FetchStatus.ERROR_INTERNAL });
    }

    /// <summary>No quest is in any state, so the list is empty.</summary>
    public void afx(NativeTypes.DataSource source, int flags, Action<aq> callback)
    {
        callback(new aq { Status = NativeTypes.FetchStatus.VALID });
    }

    /// <summary>There is nothing to show, so the quest screen closes as if the player closed it.</summary>
    public void afx(Action<ar> callback)
    {
        callback(new ar { Status = NativeTypes.UiStatus.ERROR_CANCELED });
    }

    public void afx(NativeQuest quest, Action<ar> callback)
    {
        callback(new ar { Status = NativeTypes.UiStatus.ERROR_CANCELED });
    }

    public void afx(NativeQuest quest, Action<ao> callback)
    {
        callback(new ao { Status = NativeTypes.AcceptStatus.ERROR_QUEST_NO_LONGER_AVAILABLE });
    }

    public void afx(NativeQuestMilestone milestone, Action<ap> callback)
    {
        callback(new ap { Status = NativeTypes.ClaimMilestoneStatus.ERROR_MILESTONE_CLAIM_FAILED });
    }
}
