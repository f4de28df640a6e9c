using System.Collections.Generic;

/// <summary>
/// Build config.
/// </summary>
public class BuildConfig
{
	/// <summary>
	/// The APP version key.
	/// </summary>
	public const string APP_VERSION_KEY = "AppVersion";

	/// <summary>
	/// The USE encryption key.
	/// </summary>
	public const string USE_ENCRYPTION_KEY = "SelnoRelUseEncryption";

	/// <summary>
	/// The USE dev server key.
	/// </summary>
	public const string USE_DEV_SERVER_KEY = "SelnoRelUseDevServer";

	/// <summary>
	/// The name of the config.
	/// </summary>
	public const string ConfigName = "Android";


	/// <summary>
	/// Filled once by the static constructor and not changed afterwards in this class.
	/// </summary>
	static Dictionary<string, string> configDB;

	/// <summary>
	/// Initializes the <see cref="BuildConfig"/> class.
	/// </summary>
	static BuildConfig()
	{
		// Add throws on a repeated key, which would fail type initialization and break every
		// GetData call. Each key must be distinct.
		configDB = new Dictionary<string, string>();

		
		configDB.Add(jf.axu(375766129), jf.axu(375766086));		// app version
		configDB.Add(jf.axu(375766098), jf.axu(375766052));		// use encryption
		configDB.Add(jf.axu(375766070), jf.axu(375766044));		// use dev server
		configDB.Add(jf.axu(375766504), jf.axu(375766519));
        configDB.Add(jf.axu(375766466), jf.axu(375766442));
        configDB.Add(jf.axu(375765641) , jf.axu(375766435));
        configDB.Add(jf.axu(375766462), jf.axu(375766400));
        configDB.Add(jf.axu(375766399) , jf.axu(375766400));
        configDB.Add(jf.axu(375766363), jf.axu(375766315));
        configDB.Add(jf.axu(375766326), jf.axu(375766302));

        configDB.Add(jf.axu(375759601) , jf.axu(375766315));
        configDB.Add(jf.axu(375759579) , string.Empty);

        configDB.Add(jf.axu(375759532) , string.Empty);
	}

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="key">Key.</param>
	public static string GetData(string key)
	{
		// Unknown keys and keys stored with an empty value both return string.Empty, so callers
		// cannot tell them apart.
		if (configDB.ContainsKey(key))
		{
			return configDB[key];
		}
		return string.Empty;
	}

	
}
