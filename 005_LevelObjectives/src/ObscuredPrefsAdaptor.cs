/*
 * Implements IPlayerPrefsAdaptor by passing every call straight to the anti-cheat library's
 * ObscuredPrefs with the same arguments. Code written against the adaptor interface therefore
 * reads, writes, checks, deletes and saves its keys through ObscuredPrefs. No value is cached,
 * converted or checked here, so each call's behaviour on missing keys or bad input is exactly what
 * ObscuredPrefs does.
 */
using BrivaRo;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObscuredPrefsAdaptor : IPlayerPrefsAdaptor
{
    public void DeleteAll()
    {
        ObscuredPrefs.DeleteAll();
    }

    public void DeleteKey(string key)
    {
        ObscuredPrefs.DeleteKey(key);
    }

    /// <summary>
    /// In each Get overload that takes a second argument, that argument is the default returned
    /// when the key has no stored value. The single-argument overloads use ObscuredPrefs' own
    /// default instead.
    /// </summary>
    public bool GetBool(string key, bool value)
    {
        return ObscuredPrefs.GetBool(key, value);
    }

    public bool GetBool(string key)
    {
        return ObscuredPrefs.GetBool(key);
    }

    public double GetDouble(string key, double value)
    {
        return ObscuredPrefs.GetDouble(key, value);
    }

    public double GetDouble(string key)
    {
        return ObscuredPrefs.GetDouble(key);
    }

    public float GetFloat(string key, float value)
    {
        return ObscuredPrefs.GetFloat(key, value);
    }

    public float GetFloat(string key)
    {
        return ObscuredPrefs.GetFloat(key);
    }

    public int GetInt(string key, int value)
    {
        return ObscuredPrefs.GetInt(key, value);
    }

    public int GetInt(string key)
    {
        return ObscuredPrefs.GetInt(key);
    }

    public long GetLong(string key, long value)
    {
        return ObscuredPrefs.GetLong(key, value);
    }

    public long GetLong(string key)
    {
        return ObscuredPrefs.GetLong(key);
    }

    public string GetString(string key, string value)
    {
        return ObscuredPrefs.GetString(key, value);
    }

    public string GetString(string key)
    {
        return ObscuredPrefs.GetString(key);
    }

    public bool HasKey(string key)
    {
        return ObscuredPrefs.HasKey(key);
    }

    public void Save()
    {
        ObscuredPrefs.Save();
    }

    public void SetBool(string key, bool value)
    {
        ObscuredPrefs.SetBool(key, value);
    }

    public void SetDouble(string key, double value)
    {
        ObscuredPrefs.SetDouble(key, value);
    }

    public void SetFloat(string key, float value)
    {
        ObscuredPrefs.SetFloat(key, value);
    }

    public void SetInt(string key, int value)
    {
        ObscuredPrefs.SetInt(key, value);
    }

    public void SetLong(string key, long value)
    {
        ObscuredPrefs.SetLong(key, value);
    }

    public void SetString(string key, string value)
    {
        ObscuredPrefs.SetString(key, value);
    }
}
