/*
 * Exposes a UserBase singleton through IPlayerPrefsAdaptor, so code written against that interface
 * reads and writes the same obscured settings cache. Each getter forwards to the matching typed
 * GetSetting overload and returns the supplied default when the key is missing. The one-argument
 * forms default to false, 0 or null. Setters forward to SetSetting. Save calls TryCommitChanges,
 * which writes only when the cache has unsaved changes, and a subclass override can add further
 * conditions.
 */
using BrivaRo;

public class UserBasePlayerPrefsAdaptor<T> : IPlayerPrefsAdaptor where T : UserBase<T>
{
	/// <summary>
	/// The singleton instance is captured when the adaptor is constructed, so the UserBase must
	/// already exist by then.
	/// </summary>
	private T userBase = SingletonMonoBehaviour<T>.Instance;
	private bool m_ForceSave;

	public bool ForceSave {
		get {
			return m_ForceSave;
		}
		set {
			m_ForceSave = value;
		}
	}

	public void DeleteAll()
	{
		userBase.DeleteAll ();
	}

	public void DeleteKey (string key)
	{
		userBase.DeleteKey (key);
	}

	public bool GetBool (string key, bool defaultValue)
	{
		bool value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public bool GetBool (string key)
	{
		return GetBool (key, false);
	}

	public double GetDouble (string key, double defaultValue)
	{
		double value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public double GetDouble (string key)
	{
		return GetDouble (key, 0);
	}

	public float GetFloat (string key, float defaultValue)
	{
		float value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public float GetFloat (string key)
	{
		return GetFloat (key, 0);
	}

	public int GetInt (string key, int defaultValue)
	{
		int value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public int GetInt (string key)
	{
		return GetInt (key, 0);
	}

	/// <summary>
	/// Longs are stored as strings, so a stored value that fails to parse also yields the default.
	/// </summary>
	public long GetLong (string key, long defaultValue)
	{
		long value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public long GetLong (string key)
	{
		return GetLong (key, 0L);
	}

	public string GetString (string key, string defaultValue)
	{
		string value;

		if (userBase.GetSetting (key, out value)) {
			return value;
		} else {
			return defaultValue;
		}
	}

	public string GetString (string key)
	{
		// A missing key gives null here, not the empty string that UserBase itself returns.
		return GetString (key, null);
	}

	public bool HasKey (string key)
	{
		return userBase.HasKey (key);
	}

	/// <summary>
	/// Commits changes to disk
	/// </summary>
	public void Save()
	{
		userBase.TryCommitChanges ();
	}

	public void SetBool (string key, bool value)
	{
		userBase.SetSetting (key, value);
	}

	public void SetDouble (string key, double value)
	{
		userBase.SetSetting (key, value);
	}

	public void SetFloat (string key, float value)
	{
		userBase.SetSetting (key, value);
	}

	public void SetInt (string key, int value)
	{
		userBase.SetSetting (key, value);
	}

	public void SetLong (string key, long value)
	{
		userBase.SetSetting (key, value);
	}

	public void SetString (string key, string value)
	{
		userBase.SetSetting (key, value);
	}
}
