/*
 * CachedBool and CachedInt each wrap one named user setting, held in an ObscuredBool or
 * ObscuredInt. Reading with nothing cached loads the setting from User.Instance, falling back to
 * the constructor default when GetSetting reports no value, and later reads use the cache. Writes
 * reach User.Instance only when the value differs from the cache or nothing is cached yet.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class CachedBool
{
	private string propertyName;

	private ObscuredBool defaultValue = false;

	/// <summary>
	/// Null until the first read or write.
	/// </summary>
	private ObscuredBool? cachedValue;

	public bool value
	{
		get
		{
			return GetValue();
		}
		set
		{
			SetValue(value);
		}
	}

	public CachedBool(string p, bool defaultValue)
	{
		propertyName = p;
		this.defaultValue = defaultValue;
	}

	private bool GetValue()
	{
		ObscuredBool? obscuredBool = cachedValue;
		if (!obscuredBool.HasValue)
		{
			bool result = false;
			if (!User.Instance.GetSetting(propertyName, out result))
			{
				result = defaultValue;
			}
			cachedValue = (ObscuredBool)result;
		}
		return (bool)cachedValue.Value;
	}

	private void SetValue(bool value)
	{
		ObscuredBool? obscuredBool = cachedValue;
		// For example, with true cached, setting true writes nothing and setting false updates the
		// cache and stores it; a write before any read always stores.
		if (!obscuredBool.HasValue || (bool)cachedValue.Value != value)
		{
			cachedValue = (ObscuredBool)value;
			User.Instance.SetSetting(propertyName, (bool)cachedValue.Value);
		}
	}
}
public class CachedInt
{
	private string propertyName;

	private ObscuredInt defaultValue = 0;

	private ObscuredInt? cachedValue;

	public int value
	{
		get
		{
			return GetValue();
		}
		set
		{
			SetValue(value);
		}
	}

	public CachedInt(string p, int defaultValue)
	{
		propertyName = p;
		this.defaultValue = defaultValue;
	}

	private int GetValue()
	{
		ObscuredInt? obscuredInt = cachedValue;
		if (!obscuredInt.HasValue)
		{
			int result = 0;
			if (!User.Instance.GetSetting(propertyName, out result))
			{
				result = defaultValue;
			}
			cachedValue = (ObscuredInt)result;
		}
		return (int)cachedValue.Value;
	}

	private void SetValue(int value)
	{
		ObscuredInt? obscuredInt = cachedValue;
		if (!obscuredInt.HasValue || (int)cachedValue.Value != value)
		{
			cachedValue = (ObscuredInt)value;
			User.Instance.SetSetting(propertyName, (int)cachedValue.Value);
		}
	}
}
