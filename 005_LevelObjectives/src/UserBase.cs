using CodeStage.AntiCheat.ObscuredTypes;
using BrivaRo;

/// <summary>
/// Settings go into a cache, which is written to disk at most once per frame from LateUpdate;
/// subclasses can hold back that write.
/// </summary>
public class UserBase<T> : SingletonMonoBehaviour<T> where T : UserBase<T>
{
    private ObscuredPrefsCacheAdaptor m_ObscuredCache = new ObscuredPrefsCacheAdaptor();

    public override void Awake()
    {
        base.Awake();
    }

    public virtual void LateUpdate()
    {
        TryCommitChanges();
    }

    public virtual void TryCommitChanges()
    {
        if (m_ObscuredCache.HasUnsavedChanges())
        {
            m_ObscuredCache.Save();
        }
    }

    /// <summary>
    /// Function attempts to retrive the specified setting and store it in the 'out' parameter.
    /// Will return 'true' if the setting was found, and 'false' if it was not - If false is returned,
    /// the 'out' parameter will be set to a default value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="result">Result.</param>
    public bool GetSetting(string settingName, out int result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            result = m_ObscuredCache.GetInt(settingName);
            return true;
        }

        result = 0;
        return false;
    }

    /// <summary>
    /// Function attempts to retrive the specified setting and store it in the 'out' parameter.
    /// Will return 'true' if the setting was found, and 'false' if it was not - If false is returned,
    /// the 'out' parameter will be set to a default value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="result">Result.</param>
    public bool GetSetting(string settingName, out string result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            result = m_ObscuredCache.GetString(settingName);
            return true;
        }

        result = string.Empty;
        return false;
    }

    /// <summary>
    /// Function attempts to retrive the specified setting and store it in the 'out' parameter.
    /// Will return 'true' if the setting was found, and 'false' if it was not - If false is returned,
    /// the 'out' parameter will be set to a default value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="result">Result.</param>
    public bool GetSetting(string settingName, out float result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            result = m_ObscuredCache.GetFloat(settingName);
            return true;
        }

        result = 0;
        return false;
    }

    /// <summary>
    /// Function attempts to retrive the specified setting and store it in the 'out' parameter.
    /// Will return 'true' if the setting was found, and 'false' if it was not - If false is returned,
    /// the 'out' parameter will be set to a default value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="result">Result.</param>
    public bool GetSetting(string settingName, out bool result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            result = m_ObscuredCache.GetBool(settingName);
            return true;
        }

        result = false;
        return false;
    }

    /// <summary>
    /// Long values are stored as strings, since the store has no long type. A value that fails to
    /// parse counts as missing.
    /// </summary>
    public bool GetSetting(string settingName, out long result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            string str = m_ObscuredCache.GetString(settingName);

            if (long.TryParse(str, out result))
            {
                return true;
            }
            else
            {
                result = 0;
                return false;
            }
        }

        result = 0;
        return false;
    }
    public bool GetSetting(string settingName, out double result)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            result = m_ObscuredCache.GetDouble(settingName);
            return true;
        }

        result = 0;
        return false;
    }

    #region Set Functions
    public void SetSetting(string settingName, string value)
    {
        m_ObscuredCache.SetString(settingName, value);
    }

    public void SetSetting(string settingName, int value)
    {
        m_ObscuredCache.SetInt(settingName, value);
    }

    public void SetSetting(string settingName, float value)
    {
        m_ObscuredCache.SetFloat(settingName, value);
    }

    public void SetSetting(string settingName, bool value)
    {
        m_ObscuredCache.SetBool(settingName, value);
    }

    public void SetSetting(string settingName, long value)
    {
        m_ObscuredCache.SetString(settingName, value.ToString());
    }

    public void SetSetting(string settingName, double value)
    {
        m_ObscuredCache.SetDouble(settingName, value);
    }
    #endregion

    public void DeleteKey(string key)
    {
        m_ObscuredCache.DeleteKey(key);
    }

    public void DeleteAll()
    {
        m_ObscuredCache.DeleteAll();
    }

    public bool HasKey(string key)
    {
        return m_ObscuredCache.HasKey(key);
    }

    /// <summary>
    /// Function that retrieves the specified saved int flag and increments it by the specified amount. Will return the updated value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="amount">Amount to SetSetting.</param>
    public int IncrementSetting(string settingName, int amount)
    {
        // A missing key counts as 0, so the first increment stores amount.
        int result = 0;
        GetSetting(settingName, out result);

        result += amount;

        SetSetting(settingName, result);

        return result;
    }

    /// <summary>
    /// Function that retrieves the specified saved int flag and decrements it by the specified amount. Will return the updated value.
    /// </summary>
    /// <param name="settingName">Setting name.</param>
    /// <param name="amount">Amount to SetSetting.</param>
    public int DecrementSetting(string settingName, int amount)
    {
        int result = 0;
        GetSetting(settingName, out result);

        result -= amount;

        // The call fails without saving when the result would go below zero, and returns -1;
        // callers must check for -1 and not use it as a balance.
        if (result >= 0)
        {
            SetSetting(settingName, result);
            return result;
        }

        return -1;
    }

    /// <summary>
    /// Like DeleteKey, but also reports whether the key existed.
    /// </summary>
    public bool ClearSetting(string settingName)
    {
        if (m_ObscuredCache.HasKey(settingName))
        {
            m_ObscuredCache.DeleteKey(settingName);
            return true;
        }

        return false;
    }
}
