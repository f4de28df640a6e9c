/*
 * Holds a player's completion count for a track level in an obscured integer and marks itself for
 * saving when the count changes. It converts to and from a JSON-style dictionary under the key
 * "count".
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class TrackLevelPlayerData
{
    private ObscuredInt m_CompletedCount = (ObscuredInt) 0;

    public bool IsSavePending { get; set; }

    /// <summary>
    /// Setting the same value leaves IsSavePending untouched; any change sets it to true.
    /// </summary>
    public int CompletedCount
    {
        get => (int) this.m_CompletedCount;
        set
        {
            if ((int) this.m_CompletedCount == value)
                return;
            this.m_CompletedCount = (ObscuredInt) value;
            this.IsSavePending = true;
        }
    }

    /// <summary>
    /// Returns null when the input is not a string-keyed dictionary. Data loaded here starts with
    /// IsSavePending set to false.
    /// </summary>
    public static TrackLevelPlayerData FromJson(object _json)
    {
        Dictionary<string, object> dictionary = _json as Dictionary<string, object>;
        if (dictionary == null)
            return null;
        TrackLevelPlayerData trackLevelPlayerData = new TrackLevelPlayerData();
        JsonHelper.TryGetDictionaryValue(dictionary, "count", out trackLevelPlayerData.m_CompletedCount);
        trackLevelPlayerData.IsSavePending = false;
        return trackLevelPlayerData;
    }

    public object ToJsonObj()
    {
        return new Dictionary<string, object>()
    {
      {
        "count",
        (int) this.m_CompletedCount
      }
    };
    }
}
