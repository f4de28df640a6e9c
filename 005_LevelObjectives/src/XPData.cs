/*
 * Handles XP levels: table data, a progress model, an achievement hook and a manager. XPData holds
 * the target points for each level. XPLevelModel stores the current one-based level and the points
 * banked toward the next one, marks itself dirty on every change, and converts to and from a
 * two-key dictionary. XPManager loads XPData, restores the model from the "xpLevel" user setting
 * or starts a fresh level-1 model, runs a one-off credit check from owned upgraded trick cards,
 * and writes the model back whenever it is dirty. XPLevelAchievement keeps its progress equal to
 * the player's level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

[CreateAssetMenu (fileName = "XPData.asset", menuName = "Game/XPData")]
public class XPData : ScriptableObject, ValidationUtility.IValidatable
{
    [FormerlySerializedAs ("Levels")]
    public XPLevelData[] XPLevels;

    public void RunValidation ()
    {
        // A table of two entries or fewer is rejected.
        if (XPLevels != null && XPLevels.Length <= 2) {
            throw new ValidationException ("Data requires at least 2 levels, 1 isn't useful", null);
        }

        // Entries 0 and 1 must both be zero; entry 1 belongs to level one, the starting level,
        // since the model indexes the table directly by level.
        if (XPLevels [0].TargetPoints != 0 || XPLevels [1].TargetPoints != 0) {
            throw new ValidationException ("First 2 XP levels should have target points of 0", null);
        }
    }
}

[CreateAssetMenu (menuName = "Achievements/XPLevelAchievement")]
public class XPLevelAchievement : FFAchievements.FFAchievementData
{
    protected override void OnActivated ()
    {
        // Two triggers: a level increase, and any pushed game state, which the overload below
        // narrows to the front end.
        XPManager.Instance.OnXPLevelIncreased += CurrentXPLevel;
        GameController.Instance.OnGameStateWasPushed += CurrentXPLevel;
    }

    public override void OnDeactivated ()
    {
        XPManager.Instance.OnXPLevelIncreased -= CurrentXPLevel;
        GameController.Instance.OnGameStateWasPushed -= CurrentXPLevel;
    }

    private void CurrentXPLevel (FFStates.State newState)
    {
        if (newState is GameStates.FrontEndState) {
            CurrentXPLevel ();
        }
    }

    /// <summary>
    /// Progress follows the XP level and only the shortfall is added, e.g. progress 3 at level 5
    /// adds 2; progress is never reduced.
    /// </summary>
    private void CurrentXPLevel ()
    {
        int progress;
        TryGetProgress (out progress);
        int delta = XPManager.Instance.CurrentXPLevel.XPLevel - progress;
        if (delta > 0) {
            IncrementProgress (delta);
        }
    }
}

[Serializable]
public class XPLevelData
{
    [SerializeField, Tooltip ("How many points to achieve this level")]
    private int m_TargetPoints;

    public int TargetPoints {
        get {
            return m_TargetPoints;
        }
    }
}

[Serializable]
public class XPLevelModel
{
    /// <summary>
    /// Set by both setters, read by XPManager.TrySaveProgress and cleared there after a save.
    /// </summary>
    private bool m_IsSavePendingSelf = false;

    private XPData m_Data;

    public XPLevelModel (XPData data)
    {
        m_Data = data;
    }

    [SerializeField]
    private ObscuredInt m_XPLevel = 1;

    /// <summary>
    /// Returns the data object representing the current level you're on
    /// </summary>
    public XPLevelData CurrentLevelData {
        get {
            // Indexed by the one-based level, e.g. level 3 reads XPLevels[3].
            return m_Data.XPLevels [XPLevel];
        }
    }

    public XPLevelData PrevLevelData {
        get {
            if (XPLevel >= 0) {
                return m_Data.XPLevels [XPLevel - 1];
            }
            return null;
        }
    }

    public XPLevelData NextLevelData {
        get {
            // Null at the last table entry, which is how the code detects the maximum level.
            if (XPLevel + 1 < m_Data.XPLevels.Length) {
                return m_Data.XPLevels [XPLevel + 1];
            }
            return null;
        }
    }

    /// <summary>
    /// Tells you which actual level you're currently on, NOT zero indexed! Level one is the starting level
    /// </summary>
    public int XPLevel {
        get {
            return m_XPLevel;
        }
    }

    private void SetXPLevel (int level)
    {
        m_XPLevel = level;
        m_IsSavePendingSelf = true;
    }

    [SerializeField]
    private ObscuredInt m_XPPoints = 0;

    /// <summary>
    /// How many XP Points you have
    /// </summary>
    public int XPPoints {
        get {
            return m_XPPoints;
        }
    }

    private void SetXPPoints (int points)
    {
        m_XPPoints = points;
        m_IsSavePendingSelf = true;
    }

    public bool IncrementXPPoints (int points)
    {
        // Zero passes this check; only negative values throw.
        if (points < 0) {
            throw new Exception ("Can't award negative (or Zero)points! " + points);
        }
        // At the maximum level no points are banked at all.
        if (NextLevelData != null) {
            SetXPPoints (XPPoints + points);
        }
        
        // True when the banked points reach the next target; the caller must call IncrementLevel
        // to apply it.
        return LevelUpPending ();
    }

    public bool LevelUpPending ()
    {
        return NextLevelData != null && XPPoints >= NextLevelData.TargetPoints;
    }


    public void IncrementLevel ()
    {
        if (NextLevelData == null) {
            Debug.LogError ("Can't level up, already at max level int " + XPLevel);
            return;
        }
        if (XPPoints < NextLevelData.TargetPoints) {
            Debug.LogError ("Not enough points to level: " + XPPoints + ", expected " + NextLevelData.TargetPoints);
            return;
        }

        // e.g. 120 points against a next target of 100 leaves 20 points and raises the level by
        // one.
        SetXPPoints (XPPoints - NextLevelData.TargetPoints);
        SetXPLevel (XPLevel + 1);
        // Fires once for each single level gained, so a multi-level jump fires several times.
        SingletonMonoBehaviour<XPManager>.Instance.FireXPLevelIncreased ();

        // Recursion carries leftover points through consecutive levels until they fall short or
        // the table ends.
        if (NextLevelData != null && XPPoints >= NextLevelData.TargetPoints) {
            IncrementLevel ();
        }
    }

    public bool IsSavePending ()
    {
        if (m_IsSavePendingSelf) {
            return true;
        }

        return false;
    }

    public void ClearSavePending ()
    {
        m_IsSavePendingSelf = false;
    }

    public object ToJsonObj ()
    {
        Dictionary<string, object> ret = new Dictionary<string, object> ();
        ret.Add ("xpLevel", XPLevel);
        ret.Add ("xpPoints", XPPoints);
        return ret;
    }

    public static XPLevelModel FromJsonObj (object input, XPData data)
    {
        Dictionary<string, object> dict = input as Dictionary<string, object>;
        // The 'as' cast gives null for a missing or non-dictionary input, which fails this check.
        if (!(dict is Dictionary<string, object>)) { //catches null
            return null;
        }

        XPLevelModel model = new XPLevelModel (data);

        // Get XP points, default to 0
        JsonHelper.TryGetDictionaryValue (dict, "xpLevel", out model.m_XPLevel);
        JsonHelper.TryGetDictionaryValue (dict, "xpPoints", out model.m_XPPoints);

        // The fields were written directly, bypassing the setters; the flag is reset so a freshly
        // loaded model does not count as unsaved.
        model.m_IsSavePendingSelf = false;

        // A level past the table returns null, and LoadProgress then replaces it with a fresh
        // model, discarding the stored progress.
        if (model.XPLevel >= data.XPLevels.Length) {
            MoonBugHelper.LogError (string.Format ("XPLevel {0} exceeds data table of {1}", model.XPLevel, data.XPLevels.Length), null, false);
            return null;
        }

        return model;
    }
}

public class XPManager : SingletonMonoBehaviour<XPManager>
{
    [SerializeField, HybridAssetPath, Header ("Setup")]
    private string m_XPDataPath;

    public XPData XPData
    {
        get
        {
            return m_XPData;
        }
    }

    [Header ("Debug")]
    [SerializeField]
    private XPLevelModel m_CurrentXPLevel;

    public XPLevelModel CurrentXPLevel
    {
        get
        {
            return m_CurrentXPLevel;
        }
    }

    public event Action OnXPLevelIncreased;

    [NonSerialized]
    private bool m_ShowXPLevelOnLoad;

    public bool ShowXPLevelOnLoad
    {
        get
        {
            return m_ShowXPLevelOnLoad;
        }
        set
        {
            m_ShowXPLevelOnLoad = value;
        }
    }

    private void Start ()
    {

    }

    private XPData m_XPData;

    private void LoadData ()
    {
        m_XPData = SingletonMonoBehaviour<HybridAssetMgr>.Instance.HybridResourceAdaptor.Load (m_XPDataPath, typeof(XPData)) as XPData;
        if (m_XPData == null)
        {
            Debug.LogError ("Failed to load XP Data from " + m_XPDataPath);
        }
    }

    /// <summary>
    /// Data must load before progress, because LoadProgress validates XPData and builds the model
    /// against it; the asset events then save before unload and reload both afterwards.
    /// </summary>
    public void Initialise ()
    {
        LoadData ();
        LoadProgress ();
        SingletonMonoBehaviour<HybridAssetMgr>.Instance.OnHyrbidAssetsWillUnload += OnHyrbidAssetsWillUnload;
        SingletonMonoBehaviour<HybridAssetMgr>.Instance.OnHyrbidAssetsWereLoaded += OnHyrbidAssetsWereLoaded;
    }

    private void OnHyrbidAssetsWillUnload ()
    {
        TrySaveProgress ();
    }

    private void OnHyrbidAssetsWereLoaded ()
    {
        LoadData ();
        LoadProgress ();
    }

    public void LoadProgress ()
    {
        try {
            // Validation errors are logged, but loading continues with the data as it is.
            XPData.RunValidation ();
        } catch (ValidationException e) {
            Debug.LogError ("Failed to load XP Data\n" + e.Message, e.sourceObject);
        }

        string json;
        // No setting or an empty string starts a new level-1 model; the credit check runs only for
        // restored saves.
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting ("xpLevel", out json) || String.IsNullOrEmpty (json)) {
            m_CurrentXPLevel = new XPLevelModel (XPData);
        } else {
            object dict = MiniJSON.Json.Deserialize (json);

            m_CurrentXPLevel = XPLevelModel.FromJsonObj (dict, XPData);
            if (m_CurrentXPLevel == null) {
                m_CurrentXPLevel = new XPLevelModel (XPData);
            }

            CheckXPCredit ();
        }
    }

    private void CheckXPCredit ()
    {
        bool XPUpdatedToGems = false;
		// Runs only when reading "XPLevelMigratedToGems" fails and the value read is false; the
		// setting is written true at the end.
		if (!SingletonMonoBehaviour<User>.Instance.GetSetting ("XPLevelMigratedToGems", out XPUpdatedToGems) && !XPUpdatedToGems) {
            //Calculate points
            int totalCalculatedXP = 0;
            CardManagerDataServer dataServer = SingletonMonoBehaviour<CardManager>.Instance.DataServer;
            // For each owned, upgradable trick card unlocked up to the current level, sums
            // XPPointsGiven for every upgrade level below the card's current one.
            CardDefinition[] allCards = SingletonMonoBehaviour<CardManager>.Instance.GetCardsUnlockedUptoXPLevel(SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.XPLevel);
            for (int i = 0; i < allCards.Length; i++) {
                if (SingletonMonoBehaviour<CardManager>.Instance.IsOwned (allCards [i]) && allCards [i] as TrickCardDefinition != null && CardManager.IsUpgradable (allCards [i])) {
                    int giveXPProvidedByCard = 0;
                    TrickCardDefinition card = allCards [i] as TrickCardDefinition;
                    for (int j = 0; j < card.GetUpgradeLevel (); j++) {
                        int GemsGivenAtIndex = 0;
                        GemsGivenAtIndex = (int)dataServer.GetCardLevel (card.TrickRarity, j).XPPointsGiven;
                        giveXPProvidedByCard += GemsGivenAtIndex;
                    }
                    totalCalculatedXP += giveXPProvidedByCard;
                }
            }
            //Calculate levels reached
            int totalXP = 0;
            // The stored progress as a comparable total: targets of levels 1 to current plus
            // banked points; e.g. targets 0,100,200 at levels 1 to 3, on level 3 with 30 points,
            // gives 330.
            for (int i = 1; i <= m_CurrentXPLevel.XPLevel; i++) {
                totalXP += m_XPData.XPLevels [i].TargetPoints;
            }
            totalXP += m_CurrentXPLevel.XPPoints;
            //Compare stored XP to calculated XP
            int deltaXP = totalCalculatedXP - totalXP;
            //Add XP if missing
            if (deltaXP > 0) {
                // Only missing XP is credited and a surplus is left alone; points are banked here
                // but levelling is not applied.
                SingletonMonoBehaviour<XPManager>.Instance.CurrentXPLevel.IncrementXPPoints (deltaXP);
            }

            // Flags a pending level-up for display on load; at the maximum level the flag keeps
            // its previous value.
            if (CurrentXPLevel.NextLevelData != null) {
				
                if (CurrentXPLevel.XPPoints >= CurrentXPLevel.NextLevelData.TargetPoints) {
                    ShowXPLevelOnLoad = true;
                } else {
                    ShowXPLevelOnLoad = false;
                }
            }

		    SingletonMonoBehaviour<User>.Instance.SetSetting("XPLevelMigratedToGems", true);
        } else {
            MoonBugHelper.Log ("XP Level Already migrated", null, false);
        }
    }
	
	public void TrySaveProgress()
	{
		// Writes only when dirty, so calling it every frame from Update usually does nothing.
		if(m_CurrentXPLevel != null && m_CurrentXPLevel.IsSavePending())
		{
			SingletonMonoBehaviour<User>.Instance.SetSetting ("xpLevel", Json.Serialize (m_CurrentXPLevel.ToJsonObj ()));
			m_CurrentXPLevel.ClearSavePending ();
		}
	}

	private void Update()
	{
		TrySaveProgress();
	}

    /// <summary>
    /// Called by XPLevelModel.IncrementLevel once per level gained.
    /// </summary>
    public void FireXPLevelIncreased ()
    {
        if (OnXPLevelIncreased != null) {
            OnXPLevelIncreased ();
        }
    }
}
