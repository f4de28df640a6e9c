using System;
using System.Collections.Generic;
using UnityEngine;
using LevelObjectives;
using SelnoRelClient;
using BrivaRo.MiniJSON;
using BrivaRo.DesignPatterns.ServiceLocators;

namespace Competitions
{
    
/// <summary>
/// Responsible for the game logic of the competition and maintains state.
/// 
/// This class is pretty much directly tied to the UI behaviour. (Because I don't have a clear idea of what that might look like)
/// </summary>    
public class CompetitionInstance
{
    /// <summary>
    /// Code of the store item that completes every standard objective at once.
    /// </summary>
    public const string INSTANT_COMPLETES_ALL_STANDARD_OBJECTIVES = "INSTANT_COMPLETES_ALL_STANDARD_OBJECTIVES";

    /// <summary>
    /// IDelegate is implemented by CompetitionController, which is told
    /// when the Competition Instance has qualified.
    /// </summary>
    public interface IDelegate
    {
        void OnCompetitionQualified(CompetitionInstance competition);
    }

    public delegate TrackLevelData FindTrackLevel(string path);

    public delegate string FindTrackLevelDataPath(string trackLevelName);

    public string LeaderboardId => _leaderboardId;


    ////////////////////////PUBLIC METHODS////////////////////////
    
    private CompetitionInstance()
    {
        // Subscribed for the lifetime of the instance and never removed, so the asset manager
        // keeps this object alive.
        HybridAssetMgr.Instance.OnHyrbidAssetsWillUnload += UnloadHybridAssets;
        HybridAssetMgr.Instance.OnHyrbidAssetsWereLoaded += LoadHybridAssets;
    }

    /// <summary>
    /// This constructor is used when a competition is created in code
    /// This should be used when we create a new competition,
    /// e.g. when starting qualifying, or the next competition in the series
    /// </summary>
    public CompetitionInstance(IDelegate dlgt, string leaderboardId, string trackLevelDataPath, int setIndex, long startTime, long endTime)
    {
        _delegate = dlgt;

        _state = CompetitionState.Qualifying;
        _objectiveSetIndex = setIndex;

        _startTimeUtc = startTime;
        _endTimeUtc = endTime;

        _trackLevelDataPath = trackLevelDataPath;
        _leaderboardId = leaderboardId;

        // Records when this user joined, separate from the server-declared start time.
        _userStartTimeUtc = SelnoRelTime.Convert(SelnoRelTime.UtcNow);

        // Must run before the tutorial check below, because TrackLevel is null until the asset has
        // been loaded.
        LoadHybridAssets();

        if(TrackLevel.IsTutorialLevel)
        {
            // Equal start and end times make IsInfiniteCompetition true for a tutorial level until
            // competing begins.
            _endTimeUtc = _startTimeUtc;
        }

        HybridAssetMgr.Instance.OnHyrbidAssetsWillUnload += UnloadHybridAssets;
        HybridAssetMgr.Instance.OnHyrbidAssetsWereLoaded += LoadHybridAssets;
    }

    /// <summary>
    /// Objectives are unloaded, and stay marked active, before the level reference is dropped, so
    /// their progress is saved while the level data still exists.
    /// </summary>
    public void UnloadHybridAssets()
    {
        if (AreObjectivesActive)
        {
            UnloadObjectives();
        }
        _trackLevel = null;
    }

    public void LoadHybridAssets()
    {
        _trackLevel = HybridAssetMgr.Instance.LoadAsset<TrackLevelData>(_trackLevelDataPath);

        if (_trackLevel == null)
        {
            throw new TrackLevelDataException("Failed to load track level data from path: " + _trackLevelDataPath);
        }
        
        // A saved or server-provided index beyond this level's sets is clamped to the last set;
        // e.g. an index of 3 with 2 sets becomes 1.
        if (_objectiveSetIndex >= _trackLevel.ObjectiveSets.Length)
        {
            Debug.LogWarning("Unsure if it's correct to assert this. This perhaps shouldn't be an error. Replacing with last level, at: " + _trackLevel.name);
            _objectiveSetIndex = _trackLevel.ObjectiveSets.Length - 1;
        }

        // Reloads objectives after a hybrid asset reload if they were active when the assets
        // were unloaded.
        if (AreObjectivesActive)
        {
            LoadObjectives();
        }
    }

    /// <summary>
    /// Obtains a random tip string from the tip list
    /// </summary>
    public bool GetTipMessage(out string tipMessage)
    {
        tipMessage = string.Empty;
        // Returns false and leaves an empty message when the level has no hints.
        if (_trackLevel.LocalisedHints.Length > 0)
        {
            int tipIndex = UnityEngine.Random.Range(0, _trackLevel.LocalisedHints.Length);
            tipMessage = _trackLevel.LocalisedHints[tipIndex];
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// This functions deserialises competition instance from an object that should come from minijson.
    /// It's a class function so that the competition instance constructor can be private,
    /// as we only support the serialisation/deserialisation within the CompetitionInstance class
    /// </summary>
    public static CompetitionInstance LoadFromJsonObj(object jsonObj, IDelegate dlgt, FindTrackLevelDataPath lvlDatPath)
    {
        CompetitionInstance comp;

        Dictionary<string, object> data = jsonObj as Dictionary<string, object>;
        // Anything that is not a MiniJSON object is treated as no saved competition.
        if (data == null) return null;

        string trackLevelDataPath;

        bool forceExpired = false;

        // First Deserialise all values
        string name;
        string trackLevelName;
        CompetitionState state;
        long objectiveSetIndex;
        long startTime;
        long endTime;
        object objectiveData;
        bool qualifierCompleteCongrats;
        bool hasAlertedToStart;
        int runCount;
        long userStartTime;
        try
        {
            name = (string)data["Name"];
            trackLevelName = (string)data["TrackLevelName"];
            state = (CompetitionState)Enum.Parse(typeof(CompetitionState), (string)data["State"]);
            // MiniJSON gives integers back as long, so they are cast through long before
            // narrowing.
            objectiveSetIndex = (long)data["ObjectiveSetIndex"];
            startTime = (long)data["StartTime"];
            endTime = (long)data["EndTime"];
            objectiveData = data["ObjectiveData"];
            qualifierCompleteCongrats = (bool)data["QualifierCompleteCongratsDisplayed"];
            hasAlertedToStart = (bool)data["HasAlertedUserOnMainMenu"];
            runCount = (int)(long)data["RunCount"];
            userStartTime = (long)data["UserStartTime"];
            // Optional key, so data saved before this field existed still loads, with false as the
            // default.
            if (data.ContainsKey("ForceExpired"))
            {
                forceExpired = (bool)data["ForceExpired"];
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error load competition instance from json: " + e.ToString());
            return null;
        }

        // Find the Competition data by its name if not reset
        trackLevelDataPath = lvlDatPath(trackLevelName);
        if (trackLevelDataPath == null)
        {
            Debug.LogWarning("CompetitionData no longer exists, flushing: " + trackLevelDataPath);
            return null;
        }

        // finished, construct the comp
        comp = new CompetitionInstance();

        comp._delegate = dlgt;
        
        comp._leaderboardId = name;
        comp._trackLevelDataPath = trackLevelDataPath;
        comp._objectiveSetIndex = (int)objectiveSetIndex;       
        comp._startTimeUtc = startTime;
        comp._endTimeUtc = endTime;
        comp._savedObjectives = objectiveData;
        comp._runCount = runCount;
        comp._userStartTimeUtc = userStartTime;

        comp.ForceExpired = forceExpired;
        comp.QualifierCompleteCongratsDisplayed = qualifierCompleteCongrats;
        comp.HasAlertedUserOnMainMenu = hasAlertedToStart;

        // The state is restored directly, skipping the transition check and delegate call in
        // SetStateCompeting.
        comp.SetState(state);

        comp.LoadHybridAssets();
        
        return comp;
    }
    
    /// <summary>
    /// This function serializes the completion instance into an IDictionary that can
    /// subsequently be serialised to json using minijson.
    /// </summary>
    public object SaveToJsonObj()
    {
        // Progress held by the objective manager is copied into _savedObjectives first so the
        // saved data is current.
        UpdateSavedObjectives();

        Dictionary<string, object> data = new Dictionary<string, object>();
        
        data.Add("Name", _leaderboardId);
        // Uses TrackLevel, so saving needs the level asset to be loaded.
        data.Add("TrackLevelName", TrackLevel.name);        
        data.Add("State", (this.State).ToString());
        data.Add("ObjectiveSetIndex", ObjectiveSetIndex);
        data.Add("StartTime", _startTimeUtc);
        data.Add("EndTime", _endTimeUtc);
        data.Add("ObjectiveData", _savedObjectives);
        data.Add("QualifierCompleteCongratsDisplayed", QualifierCompleteCongratsDisplayed);
        data.Add("HasAlertedUserOnMainMenu", HasAlertedUserOnMainMenu);
        data.Add("RunCount", RunCount);
        data.Add("UserStartTime", _userStartTimeUtc);
        data.Add("ForceExpired", ForceExpired);

        return data;
    }

    private void UpdateSavedObjectives()
    {
        // ensure that we don't nuke their objectives because they haven't entered the level!
        if (AreObjectivesActive)
        {
            // this is a vital step - before the objectives get reserialised they HAVE to equal the _savedObjectives
            // otherwise an error is thrown in ActivateObjectives.
            if (_objectiveMgr.LoadedObjectiveDescriptor.Value == ObjectiveSetDescriptor)
            {
                // save objective data
                object objData = _objectiveMgr.SaveObjectivesToJsonObj();
                // The round trip through a JSON string leaves a separate object in the same form
                // LoadFromJsonObj reads back, not one shared with the manager.
                string json = Json.Serialize(objData);
                object deserialized = Json.Deserialize(json);
                _savedObjectives = deserialized;
            }
            else
            {
                MoonBugHelper.LogWarning("Not overwritting competition objectives since I don't think their currently loaded. " +
                                         "Have they actually started the level?");
            }
        }
    }

    /// <summary>
    /// These two functions should be called by CompetitionController only
    /// </summary>
    public void ActivateObjectives()
    {
        if (AreObjectivesActive)
        {
            throw new Exception("Objectives are already active for level:" + this.TrackLevel.name + "  See: OnCompetitonControllerStateMachine");
        }
        LoadObjectives();
        SetAreObjectivesActive(true);
    }

    public void DeactivateObjectives()
    {
        if (!AreObjectivesActive)
        {
            throw new Exception("Objectives are already inactive for level:" + this.TrackLevel.name + "  See: OnCompetitonControllerStateMachine");
        }
        UnloadObjectives();
        SetAreObjectivesActive(false);
    }

    /// <summary>
    /// These are separate functions to ActivateObjectives & DeactivateObjectives
    /// because currently: ActivateObjectives CAN be called repeatedly.
    /// This is used if the level is reloaded while competing, (on fail), so we still can
    /// track progress.
    /// </summary>
    void LoadObjectives()
    {
        _objectiveMgr.LoadObjectivesFromJsonObj(ObjectiveSetDescriptor, _savedObjectives);
    }

    void UnloadObjectives()
    {
        // Progress is captured before the manager drops its objectives; in the other order it
        // would be lost.
        UpdateSavedObjectives();
        _objectiveMgr.UnloadObjectives();
    }

    public void SetStateCompeting()
    {
        if (_state != CompetitionState.Qualifying)
        {
            throw new Exception("Competition is not qualifying, so cannot start competing");
        }
        _state = CompetitionState.Competing;

        if (TrackLevel.IsTutorialLevel)
        {
            // Tutorial competitions get their end time from the moment competing starts rather
            // than from the server schedule.
            _endTimeUtc = SelnoRelTime.Convert(SelnoRelTime.UtcNow.AddHours(TrackLevel.TutorialLengthHours));
        }

        // Called only after the state has been changed, so the delegate sees a competing instance.
        _delegate.OnCompetitionQualified(this);
    }

    public void SetExpired()
    {
        // we have to support this function in case the client is restarted on the level.
        _endTimeUtc = SelnoRelTime.Convert(SelnoRelTime.UtcNow);   
    }

    /// <summary>
    /// Returns the time span which describes the time remaining in the competition window.
    /// Clamps the output to return a minimum value of 0 seconds.
    /// This allows the client to perform all the connectivity checks.
    /// </summary>
    public TimeSpan GetTimeRemaining()
    {
        // Negative when past the end; clamped to zero below so callers never get a negative span.
        TimeSpan ret = EndTimeUTC - SelnoRelTime.UtcNow;

        if (ret.TotalMilliseconds < 0)
        {
            return new TimeSpan(0);
        }
        return ret;
    }

    public LevelObjectiveSetData GetObjectiveSet()
    {
        // Throws if the index is out of range; LoadHybridAssets clamps only the upper end.
        return TrackLevel.ObjectiveSets[ObjectiveSetIndex];
    }

    /// <summary>
    /// Returns 0 with a logged error when objectives are inactive, so a zero here does not always
    /// mean no progress.
    /// </summary>
    public int GetCompletedObjectives(bool ignoreMirage)
    {
        if (AreObjectivesActive)
        {
            return _objectiveMgr.GetCompletedObjectiveCount(ignoreMirage);
        }
        else
        {
            Debug.LogError("Trying to check if all objectives are complete when they are not active");
            return 0;
        }
    }

    public int GetTotalObjectives(bool ignoreMirage)
    {
        if (AreObjectivesActive)
        {
            return _objectiveMgr.GetLoadedObjectiveCount(ignoreMirage);
        }
        else
        {
            Debug.LogError("Trying to check if all objectives are complete when they are not active");
            return 0;
        }
    }

    public override string ToString()
    {
        // Uses Unity's object bool check so a destroyed or missing level prints a placeholder
        // instead of throwing.
        return string.Format("Competition:{0} : Ends:{1}", 
            !TrackLevel ? "INVALID LEVEL" : TrackLevel.name,
            EndTimeUTC.ToString());
    }


    /////////////////////WRAPPERS OFF COMPETITION DATA///////////////////

    /// <summary>
    /// The competition state determines if the competition can be started or not
    /// </summary>
    public CompetitionState State => _state;

    /// <summary>
    /// The competition controller gives us the track levelname we're on, and here we return the LevelData
    /// </summary>
    public TrackLevelData TrackLevel
    {
        get 
        { 
            // Only logs; callers still receive null.
            if(_trackLevel == null)
            {
                Debug.LogError("Track level data is null");
            }
            return _trackLevel;
        }
    }

    public int ObjectiveSetIndex => _objectiveSetIndex;

    /// <summary>
    /// Both of these times go from what the server declares the time the competition should enter qualifying.
    /// So the times are independent a user completing the first qualifying session just after the 2nd.
    /// </summary>
    public DateTime StartTimeUTC
    {
        get
        {
            return SelnoRelTime.Convert(_startTimeUtc, DateTimeKind.Utc);
        }
    }

    public DateTime EndTimeUTC
    {
        get
        {
            return SelnoRelTime.Convert(_endTimeUtc, DateTimeKind.Utc);
        }
    }

    public bool ForceExpired
    {
        get
        {
            return _forceExpired;
        }

        set
        {
            _forceExpired = value;
        }
    }

    /// <summary>
    /// Is this a competition whose start and end times are the same
    /// </summary>
    public bool IsInfiniteCompetition
    {
        get
        {
            return _startTimeUtc == _endTimeUtc;
        }
    }

    

    /// <summary>
    /// Has the user been alerted to this competition's start already, by controllermenulobby.
    /// This member is saved in the instance via persistance.
    /// </summary>
    public bool HasAlertedUserOnMainMenu
    {
        get
        {
            return _alertDisplayed;
        }
        set
        {
            _alertDisplayed = value;
        }
    }

    /// <summary>
    /// Has the user been alerted to the qualification completion, by controllermenulobby
    /// </summary>
    public bool QualifierCompleteCongratsDisplayed
    {
        get
        {
            return _qualifierCompleteCongratsDisplayed;
        }
        set
        {
            _qualifierCompleteCongratsDisplayed = value;
        }
    }

    public int RunCount
    {
        get => _runCount;
        set => _runCount = value;
    }

    /// <summary>
    /// The objectives are inactive until we enter the game controller play state
    /// We can use this property to determine that.
    /// </summary>
    public bool AreObjectivesActive
    {
        get => _areObjectiveActive;
    }


    private void SetAreObjectivesActive(bool areObjectivesActive) => _areObjectiveActive = areObjectivesActive;
    
    private void SetState(CompetitionState state) => _state = state;

    public DateTime UserStartTimeUTC => SelnoRelTime.Convert(_userStartTimeUtc, DateTimeKind.Utc);

    public LevelObjectiveMgr.ObjectiveSetDescriptor ObjectiveSetDescriptor
    {
        // A new descriptor is built on each read; UpdateSavedObjectives compares it by value
        // against the manager's loaded descriptor.
        get => new LevelObjectiveMgr.ObjectiveSetDescriptor{Level = TrackLevel, SetIndex = ObjectiveSetIndex};
    }
    
    ////////////////////////PRIVATE DATA//////////////////////// 
    private LevelObjectives.LevelObjectiveMgr _objectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();

    private IDelegate _delegate;

    /// <summary>
    /// The competition state determines if the competition can be started or not
    /// </summary>
    private CompetitionState _state;

    // pointer to the trackdata/completiondata won't be serialised, and should be set in the constructor
    private TrackLevelData _trackLevel;

    // path to the data resource, we use this to load the actual data
    // it's not serialised so it should be populated on construction.
    private string _trackLevelDataPath;

    // leaderboard id used to save score
    private string _leaderboardId;

    // this is the start time utc of the competition in unix time(long) seconds
    private long _startTimeUtc;
    
    // this is the end times utc of the competition in unix time(long) seconds
    private long _endTimeUtc;

    // this is the current setid, used to display the current objectives
    private int _objectiveSetIndex;

    // this is the saved objective data.
    // we save it between each time the user completes the level so we can grab the latest values.
    // this is nullable
    private object _savedObjectives;

    private bool _qualifierCompleteCongratsDisplayed;

    private bool _alertDisplayed;

    private int _runCount;
    
    private long _userStartTimeUtc;

    private bool _forceExpired;

    private bool _areObjectiveActive;

}

}// END NAMESPACE
