/*
 * Maps a competition name to one of the configured level asset paths and loads that level's
 * TrackLevelData through the hybrid asset manager. Names are the pretty asset names of the paths,
 * so a lookup is unambiguous only while those names are unique. RunValidation enforces that, along
 * with non-empty and non-duplicate entries.
 */
using UnityEngine;
using System;
using System.Linq;
using LevelObjectives;
using ResourceMan;
using static ValidationUtility;
using Competitions.ServerData;

namespace Competitions
{
    
[CreateAssetMenu(menuName = "Competitions/CompetitionControllerData")]
public class CompetitionControllerDataClient : ScriptableObject, IValidatable
{
    [HybridAssetPath("Data/Levels/", false, ".level", HybridAssetPath.ShowMode.BothThemes)]
    public string[] AllCompetitionTracklevelPaths;

    [CardStore]
    [Header("Store Reference")]
    public int QualifyCardPackStoreItemID = -1;
    
    /// <summary>
    /// Linear scan that returns the first path whose pretty asset name equals the given name
    /// exactly, or null when none matches.
    /// </summary>
    public string FindCompetitionPathFromName(string name)
    {
        for (int i = 0; i < AllCompetitionTracklevelPaths.Length; ++i)
        {
            string temp = ResMan.PrettyAssetName(AllCompetitionTracklevelPaths[i]);
            if (name.Equals(temp))
            {
                return AllCompetitionTracklevelPaths[i];
            }
        }
        return null;
    }
    
    public TrackLevelData LoadCompetitionDataByName(string competitionName)
    {
        // error if we don't have a competitionData
        string dataPath = FindCompetitionPathFromName(competitionName);
        // A name with no configured path returns null without logging, whereas a path that fails
        // to load below is logged as an error and also returns null.
        if (string.IsNullOrEmpty(dataPath))
        {
            return null;
        }

        // load from the current hybrid asset mode setting we're in
        TrackLevelData trackLevelData = HybridAssetMgr.Instance.LoadAsset<TrackLevelData>(dataPath);
        if (trackLevelData == null)
        {
            Debug.LogError($"Unable to load competition track level from hybrid asset path: {dataPath}");
        }
        return trackLevelData;
    }

    
    public void RunValidation()
    {
        if (AllCompetitionTracklevelPaths == null ||
            AllCompetitionTracklevelPaths.Count(_ => string.IsNullOrEmpty(_)) > 0)
        {
            throw new ValidationException("AllCompetitionTracklevelPaths contains null/empty entries", this);
        }

        if (AllCompetitionTracklevelPaths.Length != AllCompetitionTracklevelPaths.Distinct().Count())
        {
            throw new ValidationException("AllCompetitionTracklevelPaths contains duplicate entries", this);
        }

        // Two different paths can still share a pretty name, and FindCompetitionPathFromName would
        // then only ever return the first of them.
        if (AllCompetitionTracklevelPaths.Select(ResMan.PrettyAssetName).Distinct().Count() != AllCompetitionTracklevelPaths.Length)
        {
            throw new ValidationException(
                "AllCompetitionTracklevelPaths summed distinct pretty asset names are not unique",
                this);
        }
    }
}

} // END NAMESPACE
