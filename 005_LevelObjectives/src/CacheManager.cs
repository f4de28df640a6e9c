/*
 * A lazily created shared instance turns a build type and file name into two kinds of path for the
 * same cached asset: a Resources.Load path relative to a Resources folder, and an absolute path
 * under Application.dataPath. LoadCachedFile loads through the first and casts the result to
 * TextAsset.
 */
using SelnoRelClient;
using UnityEngine;

/// <summary>
/// Builds paths to text assets stored per client build type under Resources/Cached. Overloads
/// without a build type use SelnoRelterManager.Instance.ClientBuildType.
/// </summary>
public class CacheManager
{
	/// <summary>
	/// Holds two entries, "Conveyor" and "Standard".
	/// </summary>
	public string[] clientBuildTypes = "Conveyor Standard".Split(' ');
	private static CacheManager ___cacheManager;
	public static CacheManager Instance
	{
		get
		{
			CacheManager cacheManager = ___cacheManager;
			if (cacheManager == null)
			{
				cacheManager = new CacheManager();
				___cacheManager = cacheManager;
			}
			return cacheManager;
		}
	}

	public TextAsset LoadCachedFile(string cachedFileName)
	{
		// Null when nothing is at the path; the cast throws if the asset found there is not a
		// TextAsset.
		return (TextAsset)Resources.Load(GetFileResourcePath(SelnoRelterManager.Instance.ClientBuildType, cachedFileName));
	}

	public TextAsset LoadCachedFile(string clientBuildType, string cachedFileName)
	{
		return (TextAsset)Resources.Load(GetFileResourcePath(clientBuildType, cachedFileName));
	}

	public string GetFileResourcePath(string cachedFileName)
	{
		return GetFileResourcePath(SelnoRelterManager.Instance.ClientBuildType, cachedFileName);
	}

	public string GetFileResourcePath(string clientBuildType, string cachedFileName)
	{
		// For example ("Standard", "levels") gives "Cached/Standard/levels".
		return "Cached/" + clientBuildType + "/" + cachedFileName;
	}

	public string GetFileDataPath(string cachedFileName)
	{
		return GetFileDataPath(SelnoRelterManager.Instance.ClientBuildType, cachedFileName);
	}

	public string GetFileDataPath(string clientBuildType, string cachedFileName)
	{
		return Application.dataPath + "/Resources/Cached/" + clientBuildType + "/" + cachedFileName;
	}
}
