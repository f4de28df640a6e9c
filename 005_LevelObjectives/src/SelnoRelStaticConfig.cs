/*
 * Loads the required server version, the update link and one language's localisation table from a
 * static data cache for a singleton subtype, and serves localised strings by key. The version and
 * link are stored in the User singleton's settings, so their getters read them from there and fall
 * back to fixed defaults. The language table reloads whenever the localisation manager's current
 * language differs from the language loaded last.
 */
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using System.Collections.Generic;
using UnityEngine;


public class SelnoRelStaticConfig<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T>, IValteriaStaticCacheMgr
{
	protected StaticDataCache m_StaticDataCache;

	public StaticDataCache StaticDataCache
	{
		get { return m_StaticDataCache; }
	}

	/// <summary>
	/// Recorded before the null check, so a failed load is not retried until the language changes.
	/// </summary>
	string m_loadedLanguage;
	/// <summary>
	/// Keeps its previous value when neither the current language nor the fallback has a table, and
	/// stays null if no table was ever found.
	/// </summary>
	Dictionary<string, object> m_loadedLanguageValue;

	public void Initialise(StaticDataCache a_StaticDataCache)
	{
		m_StaticDataCache = a_StaticDataCache;

		CacheUpdated();
	}

	public void CacheUpdated()
	{
        UpdateFromCache(m_StaticDataCache.GetDocumentSync() as Dictionary<string, object>);
    }

    void UpdateFromCache(Dictionary<string, object> a_cacheData)
    {
        string language = LocalisationManager.Instance.CurrentLanguage;
        m_loadedLanguage = language;

        if (a_cacheData != null)
        {
            // Direct indexers and casts mean a missing key throws KeyNotFoundException and a value
            // of the wrong type throws InvalidCastException.
            requiredServerVersion = (string)a_cacheData[jf.axu(0x166513E7)];
            updateUrl = (string)a_cacheData[jf.axu(0x166513DB)];

            Dictionary<string, object> localisations = (Dictionary<string, object>)a_cacheData[jf.axu(0x166513A0)];
            // Falls back to a fixed language key when the current language has no table. If that
            // key is missing too, the previous table stays loaded.
            if (!localisations.ContainsKey(language))
            {
                language = jf.axu(0x166513B4);
            }
            if (localisations.ContainsKey(language))
            {
                m_loadedLanguageValue = (Dictionary<string, object>)localisations[language];
            }
        }
        else
        {
            Debug.Log(jf.axu(0x1665138D));
        }
    }



    public bool TryGetLocalisation(string key, out string value)
	{
		// Comparing against the current language makes a language switch reload the table on the
		// next lookup.
		if (m_loadedLanguage != LocalisationManager.Instance.CurrentLanguage)
		{
			UpdateFromCache(m_StaticDataCache.GetDocumentSync() as Dictionary<string, object>);
		}

		if (m_loadedLanguageValue == null)
		{
			Debug.LogError(jf.axu(0x16651350));
			value = string.Empty;
			return false;
		}
		if (m_loadedLanguageValue.ContainsKey(key))
		{
			value = (string)m_loadedLanguageValue[key];
			return true;
		}
		// A missing key returns false but still gives a formatted placeholder containing the key,
		// and GetLocalisation passes that placeholder on.
		value = string.Format(jf.axu(0x166510F2), key);
		return false;
	}
    /// <summary>
    /// Uses the enum member's name as the key.
    /// </summary>
    public bool TryGetLocalisation(LocalisationEnum key,out string value)
    {
        return TryGetLocalisation(key.ToString(), out value);
    }
    public string GetLocalisation(LocalisationEnum key)
    {
        return GetLocalisation(key.ToString());
    }

    /// <summary>
    /// Logs failures but still returns the value from TryGetLocalisation, so callers get empty or
    /// placeholder text rather than null.
    /// </summary>
    public string GetLocalisation(string key)
    {
        string result;
        if (!TryGetLocalisation(key, out result))
        {
            Debug.LogError(jf.axu(0x166510C5) + key);
        }
        return result;
    }
    /// <summary>
    /// Read from User settings rather than a field, with a fixed default when nothing is stored.
    /// The private setter is used only by UpdateFromCache.
    /// </summary>
    public string requiredServerVersion
    {
        get
        {
            string val = null;
            if (SingletonMonoBehaviour<User>.Instance.GetSetting(jf.axu(0x1665104A), out val))
            {
                return val;
            }
            return jf.axu(0x16651029);
        }
        private set
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting(jf.axu(0x1665104A), value);
        }
    }
    public string updateUrl
    {
        get
        {
            string val = null;
            if (SingletonMonoBehaviour<User>.Instance.GetSetting(jf.axu(0x16651025), out val))
            {
                return val;
            }
            return jf.axu(0x1665100C);
        }
        // Unlike requiredServerVersion, this setter is public, so other code can overwrite the
        // stored link.
        set
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting(jf.axu(0x16651025), value);
        }
    }
}
