/*
 * Picks graphics settings for the running device and pushes them into Unity's quality level, LOD
 * bias and target frame rate. calculatePerformanceLevel first applies the inspector fallback
 * values. If a JSON config with a "performance" array is assigned, it then starts a coroutine that
 * waits for the year class and walks the config's buckets in order. A four-bit mask in
 * _settingCount lets each setting be applied once per pass, so the first matching bucket wins for
 * each setting. Clearing the last bit marks detection complete, which saves PlayerPrefs, destroys
 * child objects, logs a summary and raises OnDetectionComplete. Device queries go through Android
 * Java classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;


public class PerformanceDetector : SingletonMonoBehaviour<PerformanceDetector>
{
    public enum PerformanceLevel
    {
        UNKNOWN,
        LOW,
        MEDIUM,
        HIGH
    }

    /// <summary>
    /// Each member is a distinct bit so _settingCount can track which settings are still open; the
    /// names also serve as the JSON "settings" keys and the PlayerPrefs keys.
    /// </summary>
    public enum PerformanceSetting : int
    {
        PERFORMANCE_LEVEL = 1 << 0, // 1
        TARGET_FRAMERATE = 1 << 1, // 2
        QUALITY_LEVEL = 1 << 2, // 4
        LOD_BIAS = 1 << 3, // 8
    }

    /// <summary>
    /// Raised each time isComplete goes from false to true, after PlayerPrefs are saved and
    /// children destroyed; PerformanceThreshold subscribes to it when it has to wait.
    /// </summary>
    public event Action OnDetectionComplete;

    [Serializable]
    public class Settings
    {
        public PerformanceLevel performance;
        [Range(-1, 60)]
        public int targetFPS = 60;
        public int qualityLevel = 0;
        public float lodBias = 0.0f;
    }

    /// <summary>
    /// JSON whose optional "performance" array lists buckets, each with a "criteria" list and a
    /// "settings" object; it is released after completion.
    /// </summary>
    public TextAsset _config;
    /// <summary>
    /// Applied before any bucket is read, so every setting has a value even when no bucket matches.
    /// </summary>
    public Settings fallbackSetting;

    /// <summary>
    /// The parsed "performance" array; entries are read in order, and earlier entries win for each
    /// setting.
    /// </summary>
    private List<object> _settingList;
    /// <summary>
    /// Bit mask of the settings still open: -1 during fallbacks, 15 (all four bits) while buckets
    /// run, 0 once every setting has been applied.
    /// </summary>
    private int _settingCount;

    /// <summary>
    /// True while the year class is being fetched; the coroutine polls it once per frame.
    /// </summary>
    private bool _enterFrame = false;

    /// <summary>
    /// Id returned at registration and passed back to MoonBug.AddFunction when the debug label
    /// changes.
    /// </summary>
    private int _performanceLevelBugId;

    /// <summary>
    /// Level set by the fallback or a bucket; the performanceLevel setter writes here.
    /// </summary>
    private PerformanceLevel _manualPerformanceLevel;
    /// <summary>
    /// Level picked through the debug cycle and stored in the User setting; UNKNOWN means none was
    /// picked.
    /// </summary>
    private PerformanceLevel _performanceLevel;

    private bool _complete = false;

    // Used to work out how powerful a device is
    public void calculatePerformanceLevel()
    {	
		// A stored value is cast straight to the enum, so 0 to 3 map to UNKNOWN, LOW, MEDIUM and
		// HIGH.
		int manualPerformanceLevel = -1;
        if( User.Instance.GetSetting("din_last_gfx_level", out manualPerformanceLevel) )
        {
            _performanceLevel = (PerformanceLevel)manualPerformanceLevel;
            _performanceLevelBugId = MoonBug.AddFunction( -1, "Cycle Performance Level [Modified: " + performanceLevel.ToString(), cyclePerformanceLevels );
        }
        else
        {
            _performanceLevel = PerformanceLevel.UNKNOWN;
            _performanceLevelBugId = MoonBug.AddFunction( -1, "Cycle Performance Level [Default: " + performanceLevel.ToString() + "]", cyclePerformanceLevels );
        }

        // With every bit set, each fallback call passes the mask check, and clearing four bits
        // leaves -16, not 0, so completion is not triggered here.
        _settingCount = -1;
        ApplyPerformanceSetterBuckets(PerformanceSetting.PERFORMANCE_LEVEL, fallbackSetting.performance.ToString());
        ApplyPerformanceSetterBuckets(PerformanceSetting.QUALITY_LEVEL, fallbackSetting.qualityLevel);
        ApplyPerformanceSetterBuckets(PerformanceSetting.LOD_BIAS, fallbackSetting.lodBias);
        ApplyPerformanceSetterBuckets(PerformanceSetting.TARGET_FRAMERATE, fallbackSetting.targetFPS);

        // Re-arms all four bits (1+2+4+8) so a matching bucket can override each fallback once.
        _settingCount = 15;

        if (this._config != null)
        {
            Dictionary<string, object> jSon = Json.Deserialize(this._config.text) as Dictionary<string, object>;
            // Without a config or a "performance" key the coroutine is not started, and nothing
            // else in this method sets isComplete.
            if (jSon.ContainsKey("performance"))
            {
                _settingList = (List<object>)jSon["performance"];

                StartCoroutine(RunPerformanceSetterBuckets());
            }
        }

    }

    private IEnumerator RunPerformanceSetterBuckets()
    {
        // Sets _enterFrame; it is cleared at once when a cached year class exists, otherwise only
        // when yearClassCalculated runs.
        CalculateYearClass();

        // Wait until the yearClass has been reported back before running the buckets.
        while (_enterFrame)
            yield return null;

        // Buckets run only after the wait, so yearClass criteria compare against a computed value.
        ApplyPerformanceSetterBuckets();
        // Forces completion even when some settings matched no bucket; those keep their fallback
        // values. If the buckets already cleared every bit, isComplete is already true and this is
        // skipped.
        if (!isComplete)
        {
            isComplete = true;
        }
    }

    // Applies the cached settings when they were stored for the given device model.
    private void ApplyPerformanceSetterBuckets(string aDeviceModel)
    {
        // Re-applies values cached in PlayerPrefs only when the stored "deviceModel" equals the
        // argument; each still passes the bit check, so settings already applied in this pass stay
        // unchanged.
        bool deviceModelFound = false;
        if (PlayerPrefs.HasKey("deviceModel"))
        {
            string devModel = PlayerPrefs.GetString("deviceModel");
            deviceModelFound = devModel.Equals(aDeviceModel);
        }

        // apply the cached value and make sure it hasn't been overridden
        if (deviceModelFound)
        {
            if (PlayerPrefs.HasKey("PERFORMANCE_LEVEL"))
            {
                string perfLevel = PlayerPrefs.GetString("PERFORMANCE_LEVEL");
                ApplyPerformanceSetterBuckets(PerformanceSetting.PERFORMANCE_LEVEL, perfLevel);
            }
            if (PlayerPrefs.HasKey("TARGET_FRAMERATE"))
            {
                int targFPS = PlayerPrefs.GetInt("TARGET_FRAMERATE");
                ApplyPerformanceSetterBuckets(PerformanceSetting.TARGET_FRAMERATE, targFPS);
            }
            if (PlayerPrefs.HasKey("QUALITY_LEVEL"))
            {
                int targQualityLevel = PlayerPrefs.GetInt("QUALITY_LEVEL");
                ApplyPerformanceSetterBuckets(PerformanceSetting.QUALITY_LEVEL, targQualityLevel);
            }
            if (PlayerPrefs.HasKey("LOD_BIAS"))
            {
                float targLodBias = PlayerPrefs.GetFloat("LOD_BIAS");
                ApplyPerformanceSetterBuckets(PerformanceSetting.LOD_BIAS, targLodBias);
            }
        }
    }

    // Iterates thru the performace buckets to set performance values
    private void ApplyPerformanceSetterBuckets()
    {
        if (!this.isComplete)
        {
            Dictionary<string, object> setting;
            for (int i = 0; i < _settingList.Count; i++)
            {
                setting = (Dictionary<string, object>)_settingList[i];
                ApplyPerformanceSetterBuckets(ref setting);

                // Clearing the last bit has already run completion, which sets _settingList to
                // null, so the loop must stop before reading _settingList.Count again.
                if (_settingCount == 0)
                    break;
            }
        }
    }

    // This takes the passed in reference from ApplyPerformanceSetterBuckets, determines
    // 1st : Whether the passed in setting meets any of the configured criteria
    // 2nd : If the criteria has been met then the settings will be applied to the appropriate properties
    void ApplyPerformanceSetterBuckets(ref Dictionary<string, object> setting)
    {
        // An entry lacking either key is skipped; within an entry, criteria objects are tried in
        // order.
        if (setting.ContainsKey("criteria") && setting.ContainsKey("settings"))
        {
            int i, j;
            List<object> criteriaList = (List<object>)setting["criteria"];
            Dictionary<string, object> settings;
            Dictionary<string, object> criteria;
            for (i = 0; i < criteriaList.Count; i++)
            {
                criteria = (Dictionary<string, object>)criteriaList[i];
                // The list matches when any name equals the board name from fetchDeviceModel,
                // ignoring case; a match applies the entry at once and skips its startingcriteria.
                if (criteria.ContainsKey("deviceModel"))
                {
                    List<object> deviceModels = (List<object>)criteria["deviceModel"];
                    for (j = 0; j < deviceModels.Count; j++)
                    {
                        if (this.fetchDeviceModel().Equals((string)deviceModels[j], StringComparison.OrdinalIgnoreCase))
                        {
                            this.ApplyPerformanceSetterSettings(ref setting);
                            return;
                        }
                    }
                }

                // Every key present must pass, and absent keys impose no condition. The first
                // failing check returns from the whole entry, so later criteria objects in the
                // same entry are not tried.
                if (criteria.ContainsKey("startingcriteria"))
                {
                    settings = (Dictionary<string, object>)criteria["startingcriteria"];

                    if (settings.ContainsKey("platform"))
                    {
                        RuntimePlatform aPlatform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), (string)settings["platform"]);
                        if (aPlatform != Application.platform)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("PERFORMANCE_LEVEL"))
                    {
                        PerformanceLevel aPerfLevel = (PerformanceLevel)Enum.Parse(typeof(PerformanceLevel), (string)settings["PERFORMANCE_LEVEL"]);
                        // Compares against the effective level at this moment, which an earlier
                        // bucket's PERFORMANCE_LEVEL may already have changed.
                        if (aPerfLevel != performanceLevel)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("minScreenResulution"))
                    {
                        // Expects "WIDTHxHEIGHT" as minimums: "1280x720" passes on 1920x1080 but
                        // fails on 1136x640, because 1136 < 1280.
                        string[] data = ((string)settings["minScreenResulution"]).Split('x');

                        int aWidth = System.Convert.ToInt32(data[0]);
                        if (Screen.width < aWidth)
                        {
                            return;
                        }
                        int aHeight = System.Convert.ToInt32(data[1]);
                        if (Screen.height < aHeight)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("graphicsMemorySize"))
                    {
                        // Memory size, processor count, year class and API version are minimums;
                        // processorType and graphicsDeviceName must match exactly, including case.
                        int aGraphicsMemorySize = System.Convert.ToInt32(settings["graphicsMemorySize"]);
                        if (aGraphicsMemorySize > SystemInfo.graphicsMemorySize)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("processorCount"))
                    {
                        int aProcessorCount = System.Convert.ToInt32(settings["processorCount"]);
                        if (aProcessorCount > SystemInfo.processorCount)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("processorType"))
                    {
                        string aProcessorType = (string)settings["processorType"];
                        if (!aProcessorType.Equals(SystemInfo.processorType))
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("graphicsDeviceName"))
                    {
                        string aGraphicsDeviceName = (string)settings["graphicsDeviceName"];
                        if (!aGraphicsDeviceName.Equals(SystemInfo.graphicsDeviceName))
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("yearClass"))
                    {
                        int aYearClass = System.Convert.ToInt32(settings["yearClass"]);
                        // A year class of -1, stored when parsing fails, fails any positive
                        // requirement: -1 < 2012 returns.
                        if (yearClass < aYearClass)
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("isLowRamDevice"))
                    {
                        bool aIsLowRamDevice = (bool)settings["isLowRamDevice"];
                        if (aIsLowRamDevice != this.isLowRamDevice())
                        {
                            return;
                        }
                    }
                    if (settings.ContainsKey("androidApiVersion"))
                    {
                        int aAndroidApiVersion = System.Convert.ToInt32(settings["androidApiVersion"]);
                        if (aAndroidApiVersion > this.androidApiVersion())
                        {
                            return;
                        }
                    }

                    // check for a case in which a setting is defined and has the complete criteria
                    this.ApplyPerformanceSetterSettings(ref setting);
                    // If settings are still open, the next criteria object is checked too;
                    // re-applying this same entry changes nothing, because its bits are already
                    // cleared.
                    if (this.isComplete)
                    {
                        return;
                    }
                }
            }
        }
    }

    private void FindDeviceModels()
    {
    }

    private void FindStartingCriteria()
    {
    }

    // This will apply all the settings in the setting list.
    private void ApplyPerformanceSetterSettings(ref Dictionary<string, object> setting)
    {
        if (setting.ContainsKey("settings"))
        {
            Dictionary<string, object> settings = (Dictionary<string, object>)setting["settings"];

            // Enum.GetNames and Enum.GetValues are both ordered by value, so index i pairs each
            // name with its own value; keys that are not PerformanceSetting names are ignored.
            string[] keys = Enum.GetNames(typeof(PerformanceSetting));
            Array values = Enum.GetValues(typeof(PerformanceSetting));

            for (int i = 0; i < keys.Length; i++)
            {
                if (settings.ContainsKey(keys[i]))
                {
                    ApplyPerformanceSetterBuckets((PerformanceSetting)values.GetValue(i), settings[keys[i]]);
                }
            }
        }
    }

    // This applies single setting detected. This is needed as some settings will use different data types.
    private void ApplyPerformanceSetterBuckets(PerformanceSetting aSetting, object aValue)
    {
        // Skips a setting whose bit is already cleared. With mask 15, applying QUALITY_LEVEL (4)
        // leaves 11, and a later QUALITY_LEVEL value is ignored.
        if ((_settingCount & ((int)aSetting)) != 0)
        {
            _settingCount &= ~(int)aSetting;

            switch (aSetting)
            {
                case PerformanceSetting.PERFORMANCE_LEVEL:
                    // The value must be a level name such as "MEDIUM"; it goes through the
                    // performanceLevel setter, and the saved string is the effective level, which
                    // is the user's pick when one exists.
                    performanceLevel = (PerformanceLevel)Enum.Parse(typeof(PerformanceLevel), (string)aValue);
                    PlayerPrefs.SetString(aSetting.ToString(), performanceLevel.ToString());
                    break;
                case PerformanceSetting.QUALITY_LEVEL:
                    qualityLevel = System.Convert.ToInt32(aValue);
                    PlayerPrefs.SetInt(aSetting.ToString(), qualityLevel);
                    break;
                case PerformanceSetting.LOD_BIAS:
                    lodBias = System.Convert.ToSingle(aValue);
                    PlayerPrefs.SetFloat(aSetting.ToString(), lodBias);
                    break;
                case PerformanceSetting.TARGET_FRAMERATE:
                    targetFPS = System.Convert.ToInt32(aValue);
                    PlayerPrefs.SetInt(aSetting.ToString(), targetFPS);
                    break;
            }
            // All three Unity settings are pushed from the current properties on every call, so
            // the last call leaves Unity matching them.
            QualitySettings.SetQualityLevel(qualityLevel);
            QualitySettings.lodBias = lodBias;
            Application.targetFrameRate = targetFPS;
            // Clearing the last bit here runs ApplyPerformanceFinish through the isComplete
            // setter.
            this.isComplete = _settingCount == 0;
        }
    }

    // Once all the settings have been applied. The setters will be destroyed and any performance results will be saved.
    private void ApplyPerformanceFinish()
    {
        PlayerPrefs.Save();
        _settingList = null;
        _config = null;
        // Destroy is deferred until the end of the frame, so childCount stays stable and every
        // child is reached by index.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform trans = transform.GetChild(i);
            if (trans != null)
            {
                Destroy(trans.gameObject);
            }
        }

        StringBuilder _stringBuilder = new StringBuilder();
        _stringBuilder.AppendFormat("Performance Detector Complete");
        _stringBuilder.AppendFormat("\nPerformance: {0}", performanceLevel);
        _stringBuilder.AppendFormat("\nDevice Name: {0}", this.fetchDeviceModel());
        _stringBuilder.AppendFormat("\nYear Class: {0}", this.yearClass);
        MoonBug.ApplicationData(MoonBug.LogColor.grey, _stringBuilder.ToString());

        if( this.OnDetectionComplete != null )
            this.OnDetectionComplete();
    }

    // This is a MoonBug function just to cycle the PerformanceLevel.
    private void cyclePerformanceLevels()
    {
        // Moves the user's pick one step, wrapping from HIGH back to UNKNOWN, and stores it so
        // calculatePerformanceLevel reads it on the next run.
        switch (_performanceLevel)
        {
            case PerformanceLevel.UNKNOWN:
                _performanceLevel = PerformanceLevel.LOW;
                break;
            case PerformanceLevel.LOW:
                _performanceLevel = PerformanceLevel.MEDIUM;
                break;
            case PerformanceLevel.MEDIUM:
                _performanceLevel = PerformanceLevel.HIGH;
                break;
            case PerformanceLevel.HIGH:
                _performanceLevel = PerformanceLevel.UNKNOWN;
                break;
        }

		SingletonMonoBehaviour<User>.Instance.SetSetting("din_last_gfx_level", (int)_performanceLevel);

        // 0 is UNKNOWN, where the getter falls back to the configured level, so the label shows
        // that level.
        if ((int)_performanceLevel == 0)
        {
            MoonBug.AddFunction(_performanceLevelBugId, "Cycle Performance Level [Default: " + _manualPerformanceLevel.ToString() + "]", cyclePerformanceLevels);
        }
        else
        {
            MoonBug.AddFunction(_performanceLevelBugId, "Cycle Performance Level [Modified: " + _performanceLevel.ToString(), cyclePerformanceLevels);
        }
    }

    // Gets the name of the deviceModel
    public string fetchDeviceModel()
    {
        // Returns Build.BOARD, and deviceModel criteria are matched against this board name.
        return this.fetchBoardName();
    }

    // Gets the verion of the android OS
    public int androidApiVersion()
    {
        int aResult = 0;
        // Reads Build.VERSION.SDK_INT through JNI, so this works only on Android.
        AndroidJavaClass _build_version = new AndroidJavaClass("android.os.Build$VERSION");
        aResult = _build_version.GetStatic<int>("SDK_INT");

        return aResult;
    }

    // Gets the device board name
    public string fetchBoardName()
    {
        AndroidJavaClass _android_build = new AndroidJavaClass("android.os.Build");
        string aResult = _android_build.GetStatic<string>("BOARD");

        return aResult;
    }

    // Gets whether the device is a LowRamDevice
    public bool isLowRamDevice()
    {
        // Goes from the current ActivityThread to the application and its "activity" system
        // service, then asks that service for isLowRamDevice.
        AndroidJavaClass activityThread = new AndroidJavaClass("android.app.ActivityThread");
        AndroidJavaObject currentActivityThread = activityThread.CallStatic<AndroidJavaObject>("currentActivityThread");
        AndroidJavaObject context = currentActivityThread.Call<AndroidJavaObject>("getApplication").Call<AndroidJavaObject>("getSystemService", "activity");

        bool aResult = context.Call<bool>("isLowRamDevice");
        return aResult;
    }

    /// <summary>
    /// The user's pick wins when set; otherwise the configured level is returned. Assigning changes
    /// only the configured level, so it never overrides the user's pick.
    /// </summary>
    public PerformanceLevel performanceLevel
    {
        get
        {
            if (_performanceLevel == PerformanceLevel.UNKNOWN)
            {
                return _manualPerformanceLevel;
            }
            else
            {
                return _performanceLevel;
            }
        }
        set
        {
            _manualPerformanceLevel = value;
        }
    }

    public int qualityLevel { get; private set; }

    public float lodBias { get; private set; }

    public int targetFPS { get; private set; }

    public float profiledFPS { get; private set; }

    /// <summary>
    /// Only a change from false to true runs ApplyPerformanceFinish; setting true again does
    /// nothing more, and setting false re-arms it.
    /// </summary>
    public bool isComplete
    {
        get
        {
            return _complete;
        }
        private set
        {
            if (value && !_complete)
            {
                _complete = value;
                ApplyPerformanceFinish();
            }
            else
            {
                _complete = value;
            }
        }
    }

    public int yearClass { get; private set; }

    /// <summary>
    /// A cached value other than -1 is used at once. A missing or -1 entry asks the Java side to
    /// compute it, and the coroutine waits until yearClassCalculated clears _enterFrame.
    /// </summary>
    private void CalculateYearClass()
    {
        _enterFrame = true;

        // The yearClass is cached and can be modified by updating the yearClass key to the player_pref file.
        // This modification will occur before any performance test are run.
        yearClass = -1;
        if (PlayerPrefs.HasKey("yearClass"))
        {
            yearClass = PlayerPrefs.GetInt("yearClass", -1);
            Debug.Log("Cached Year Class" + yearClass);
        }
        if (yearClass == -1)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            jc.CallStatic("calculateYearClass");
        }
        else
        {
            _enterFrame = false;
        }
    }

    /// <summary>
    /// Receives the year class as text; unparsable text stores -1, which makes the next
    /// CalculateYearClass ask again. Clearing the flag lets the waiting coroutine continue.
    /// </summary>
    public void yearClassCalculated(string aValue)
    {
        int yearClass = -1;
        if ( !int.TryParse(aValue, out yearClass) )
        {
            yearClass = -1;
        }
        this.yearClass = yearClass;
        PlayerPrefs.SetInt("yearClass", yearClass);
        Debug.Log("Calculated Year Class" + this.yearClass);
        _enterFrame = false;
    }
}
