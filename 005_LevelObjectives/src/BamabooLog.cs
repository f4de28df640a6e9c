/*
 * At Start, reads the display version from a JSON text resource and publishes it, along with a
 * build-config string, as MoonBug application data in slots 0 and 1.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class BamabooLog : SingletonMonoBehaviour<BamabooLog>
{
	public string m_Version = string.Empty;

	private string m_GeneratedBuildConfig = string.Empty;

	private void Start()
	{
		TextAsset textAsset = Resources.Load("Version/AutoVersion", typeof(TextAsset)) as TextAsset;
		if (textAsset != null)
		{
			// The cast assumes the JSON's top level is an object.
			Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(textAsset.text);
			if (dictionary.ContainsKey("display"))
			{
				m_Version = dictionary["display"].ToString();
			}
			else
			{
				Debug.LogWarning("cannot find 'display' version");
			}
		}
		else
		{
			Debug.LogWarning("cannot find 'Version/AutoVersion'");
		}
		// Runs even when loading failed, in which case the version text stays empty.
		MoonBug.ApplicationData(0, string.Format("Ver: " + m_Version));
		MoonBug.ApplicationData(1, string.Format("Config: " + GetBuildConfig()));
	}

	public string GetBuildConfig()
	{
		string text = string.Empty;
		// Returns an empty string unless m_GeneratedBuildConfig holds text, in which case it
		// returns ";overrode=" followed by that text.
		if (text != m_GeneratedBuildConfig)
		{
			return text + ";overrode=" + m_GeneratedBuildConfig;
		}
		return text;
	}
}
