/*
 * Holds the server-side competition settings: the cycle start and force-kill times, the ordered
 * list of competitions with their lengths, and the XP thresholds that choose an objective set.
 * GetCompetitionCycleHours totals one pass through CompetitionOrder.
 * GetObjectiveSetIndexForXPLevel maps a player's XP level to an index into a level's objective
 * sets.
 */
using System;
using UnityEngine;
using static ValidationUtility;

namespace Competitions.ServerData {
    
/// <summary>
/// The description of Ultimate Hangtime's competitions.
/// These describe values used in the competition minigame (the Best Of Series)
/// </summary>
[CreateAssetMenu(menuName = "Objectives/Controller Server Data")] 
public class CompetitionControllerDataServer : ScriptableObject, IValidatable
{
    [Tooltip("What is the start date of the competition cycle")]
    public long CompetitionCycleStartDateUTC;

    [Tooltip("How many days will the leaderboard entries last on the server after the competition expires, allowing collection of rewards")]
    public int LeaderboardMaxCollectionWindowHours;
    
    [Tooltip("Once a competition has started on a client, it can't be modified or ended early from any changes from the server.\n\n" +
             "If you want to end current competitions, then you can use this field, clients will kill any competitions with a start date before this time." +
             "So this is useful if you want to end a currently active competition for all users.\n\n" +
             "It is good practice when changing the CompetitionCycleStartDateUTC to change this to the same value.")]
    public long ForceKillCompetitionStartDateUTC;    
    
    [Tooltip("Containst information about the order and length of the competitions.\n\n" +
             "It is important to modify this following the steps in the wiki under: 'Changing competition length or cycle order'")]
    public CompetitionServerData[] CompetitionOrder;

    [Tooltip("Describes which ObjectSet to use in TrackLevelData based on the player's XP level.\n" +
         "Each index describes a minimum PlayerXP level, and the index relates to the index of the ObjectiveSet index in TrackLevelData")]
    public ObjectiveSetServerData[] ObjectiveSets;
    
    
    /// <summary>
    /// Returns the index just before the first entry whose minimum is above playerXPLevel, so the
    /// minima must be in ascending order. With minima 0, 5 and 10, a level of 7 gives 1 and a level
    /// of 12 gives 2. A level below the first minimum, or an empty array, gives -1.
    /// </summary>
    public int GetObjectiveSetIndexForXPLevel(int playerXPLevel)
    {
        for (int i = 0; i < ObjectiveSets.Length; ++i)
        {
            if (playerXPLevel < ObjectiveSets[i].MinimumXPLevel)
            {
                return i - 1;
            }
        }
        return ObjectiveSets.Length -1;
    }
    
    /// <summary>
    /// Sums LengthHours over every competition in the order, so lengths of 24 and 48 give a 72 hour
    /// cycle.
    /// </summary>
    public int GetCompetitionCycleHours()
    {
        int cycleHours = 0;
        for (int i = 0; i < CompetitionOrder.Length; ++i)
        {
            cycleHours += CompetitionOrder[i].LengthHours;
        }
        return cycleHours;
    }
    
    public void RunValidation()
    {
    }    
}

[Serializable]
public class CompetitionServerData
{
    [HybridAssetPath]
    public string LevelPath;
    public int LengthHours;

    /// <summary>
    /// Derived from LevelPath on each read, in the same pretty-name form that
    /// CompetitionControllerDataClient compares against when finding a level by name.
    /// </summary>
    public string Name
    {
        get
        {
            return ResourceMan.ResMan.PrettyAssetName(LevelPath);
        }
    }
}

[Serializable]
public class ObjectiveSetServerData
{
    public int MinimumXPLevel;
}

}// END NAMESPACE
