// Stand-in for Google Play Games' QuestFetchFlags: the quest states a fetch asks for.
using System;

namespace GooglePlayGames.BasicApi.Quests
{
    [Flags]
    public enum QuestFetchFlags
    {
        Upcoming = 1,
        Open = 2,
        Accepted = 4,
        Completed = 8,
        CompletedNotClaimed = 16,
        Expired = 32,
        EndingSoon = 64,
        Failed = 128,
        All = -1
    }
}
