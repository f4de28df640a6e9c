/*
 * Loads one language's key-to-text table from a JSON text asset in Resources, can overlay it with
 * an online delta document, and answers lookups, giving "<key>" for keys it does not have. Init
 * picks a language code, which is either forced, saved in PlayerPrefs, or read from the device. It
 * loads that code and, if no asset exists, loads the fallback language instead. It then applies
 * that language's font replacement and font scale. LoadLocalisation shares m_CurrentLanguage and
 * m_LoadLanguageCompleted with PurgeLocalisation and the online handler. The load callback runs
 * after every load that gets past the same-language check, even one that found no asset.
 */
using SelnoRelClient;
using SelnoRelClient.StaticDataAPI.StaticDataCache;
using BrivaRo.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	public delegate void LocalisationManagerCallback();

	[System.Serializable]
	public class FontLanguageOverride
	{
		public UIFont m_Font;

		public LanguageEnum m_Language = LanguageEnum.en;
	}

	[System.Serializable]
	private sealed class FontScaleOverride
	{
		public LanguageEnum m_Language = LanguageEnum.en;

		public float m_FontScale = 1f;

		[SerializeField]
		[Multiline]
		private string m_Notes = string.Empty;
	}

	[Header("Debug")]
	public bool m_Debug;

	public bool m_EditorOverride;

	public LanguageEnum m_EditorLanguage = LanguageEnum.en;

	[SerializeField]
	[Header("Fallback Language")]
	private LanguageEnum m_FallbackLanguage = LanguageEnum.en;

	[SerializeField]
	private bool m_ForceFallbackLanguage;

	private string m_AlwaysLoadDocumentLangPrefKey = string.Empty;

	[SerializeField]
	private bool m_InitOnAwake;

	[Header("Font Overrides")]
	[Tooltip("This should be a font that contains every single character like Arial")]
	public UIFont fallbackFont;

	[Tooltip("This should be a reference UIFont that points to your default font")]
	public UIFont referenceFont;

	[Tooltip("A list of fonts that should nopt be changed to the reference font on load")]
	public UIFont[] doNotOverride;

	public FontLanguageOverride[] LanguageOverrides;

	[SerializeField]
	private FontScaleOverride[] m_FontScaleOverrides;

	private string m_ForceLanguageTo = string.Empty;

	private string m_CurrentLanguage = string.Empty;

	private Dictionary<string, string> m_LocalisationDictionary;

	private bool m_LoadLanguageCompleted;

	[SerializeField]
	private float m_FontScale = 1f;

	public bool m_OnlineUpdates;

	private LocalisationDeltaStaticDataCache m_LocalisationDeltaStaticDataCache;

	private string m_LetterListExtention = string.Empty;

	private LocalisationManagerCallback loadLanguageCallback;

	public string CurrentLanguage
	{
		get
		{
			return m_CurrentLanguage;
		}
	}

	public string ForceLanguage
	{
		set
		{
			m_ForceLanguageTo = value;
		}
	}

	public float FontScale
	{
		get
		{
			return m_FontScale;
		}
	}

	public virtual string LetterListExtention
	{
		get
		{
			return m_LetterListExtention;
		}
		set
		{
			m_LetterListExtention = value;
		}
	}

	public LocalisationManagerCallback LoadLanguageCallback
	{
		get
		{
			return loadLanguageCallback;
		}
		set
		{
			loadLanguageCallback = value;
		}
	}

	public override void Awake()
	{
		base.Awake();
		// In edit mode Init always runs, whatever m_InitOnAwake says; in play mode other code must
		// call Init unless m_InitOnAwake is set.
		if (m_InitOnAwake || !Application.isPlaying)
		{
			Init();
		}
	}

	public void Init()
	{
		SetLanguageToLocalisation();
	}

	private void SetLanguageToLocalisation()
	{
		// A code set through ForceLanguage before Init wins. Otherwise the detected code is kept
		// in m_ForceLanguageTo, so a later Init call reuses it and does not detect again.
		if (string.IsNullOrEmpty(m_ForceLanguageTo))
		{
			m_ForceLanguageTo = GetLocalisationAs2CharCode();
		}
		LoadLocalisation(m_ForceLanguageTo);
		if (!m_LoadLanguageCompleted)
		{
			// Runs only when the chosen language has no resource file, so the fallback file is
			// loaded in its place while m_ForceLanguageTo keeps the chosen code.
			LoadLocalisation(m_FallbackLanguage.ToString());
		}
		if (LanguageOverrides != null)
		{
			for (int i = 0; i < LanguageOverrides.Length; i++)
			{
				// Matches against m_ForceLanguageTo, the chosen code, not the language actually
				// loaded, so a fallback load still takes the chosen language's font.
				if (LanguageOverrides[i].m_Language.ToString() == m_ForceLanguageTo)
				{
					referenceFont.replacement = LanguageOverrides[i].m_Font;
					break;
				}
			}
		}
		// Reset before the scan so that a language with no override goes back to scale 1 instead
		// of keeping the previous language's scale.
		m_FontScale = 1f;
		if (m_FontScaleOverrides != null)
		{
			for (int j = 0; j < m_FontScaleOverrides.Length; j++)
			{
				if (m_FontScaleOverrides[j].m_Language.ToString() == m_ForceLanguageTo)
				{
					m_FontScale = m_FontScaleOverrides[j].m_FontScale;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the fallback when forced. Otherwise it returns a code saved in PlayerPrefs, or else
	/// a code derived from the device, which is then saved, so detection runs only until a saved
	/// value exists.
	/// </summary>
	public string GetLocalisationAs2CharCode()
	{
		string result = m_FallbackLanguage.ToString();
		if (m_ForceFallbackLanguage)
		{
			return m_FallbackLanguage.ToString();
		}
		if (PlayerPrefs.HasKey(m_AlwaysLoadDocumentLangPrefKey))
		{
			result = PlayerPrefs.GetString(m_AlwaysLoadDocumentLangPrefKey);
			return result;
		}
		result = FFUtils.GetLanguageCode();
		MoonBug.ApplicationData(0, "GetLocalisationAs2CharCode() : Lang from FFUtils = " + result);
		// Only the listed three-letter French and Spanish codes from FFUtils are used. Any other
		// FFUtils result is dropped and Application.systemLanguage decides, with unlisted
		// languages becoming "en" rather than m_FallbackLanguage.
		if (result == "fra" || result == "fre")
		{
			result = "fr";
		}
		else if (result == "spa" || result == "esp")
		{
			result = "es";
		}
		else
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Danish:
				result = "da";
				break;
			case SystemLanguage.Finnish:
				result = "fi";
				break;
			case SystemLanguage.French:
				result = "fr";
				break;
			case SystemLanguage.German:
				result = "de";
				break;
			case SystemLanguage.Italian:
				result = "it";
				break;
			case SystemLanguage.Norwegian:
				result = "no";
				break;
			case SystemLanguage.Polish:
				result = "pl";
				break;
			case SystemLanguage.Portuguese:
				result = "pt";
				break;
			case SystemLanguage.Russian:
				result = "ru";
				break;
			case SystemLanguage.Spanish:
				result = "es";
				break;
			case SystemLanguage.Swedish:
				result = "sv";
				break;
			case SystemLanguage.Thai:
				result = "th";
				break;
			case SystemLanguage.Turkish:
				result = "tr";
				break;
			case SystemLanguage.Vietnamese:
				result = "vi";
				break;
			default:
				result = "en";
				break;
			}
		}
		if (!m_ForceFallbackLanguage)
		{
			PlayerPrefs.SetString(m_AlwaysLoadDocumentLangPrefKey, result);
		}
		return result;
	}

	public void PrepareDynamicFont(Font font, int fontSize)
	{
		string text = GetLocalisation(LocalisationEnum.LetterList.ToString());
		text += LetterListExtention;
		// Asks the font to put every character of the localised LetterList string, plus
		// LetterListExtention, into its texture at the scaled size used by GetScaledFontSize.
		font.RequestCharactersInTexture(text, GetScaledFontSize(fontSize));
	}

	public int GetScaledFontSize(int fontSize)
	{
		// For example, size 20 with scale 1.15 gives RoundToInt(23.0) = 23.
		return Mathf.RoundToInt((float)fontSize * FontScale);
	}

	public void LoadLocalisation(string _language)
	{
		// After a successful load, a repeat request for the same language returns here with no
		// callback, and a different language clears the table first. After a failed load the flag
		// stays false, so every call tries again.
		if (m_LoadLanguageCompleted)
		{
			if (_language != m_CurrentLanguage)
			{
				PurgeLocalisation();
			}
			else
			{
				return;
			}
		}
		// Set before the asset check, so even when the asset is missing this holds the requested
		// code, which HandleLocalisationDocumentResponse uses as its lookup key.
		m_CurrentLanguage = _language;
		TextAsset textAsset = Resources.Load<TextAsset>(_language);
		if (textAsset != null)
		{
			// The asset must be a JSON object; each value is stored through ToString, so a null
			// JSON value throws here.
			Dictionary<string, object> dictionary = BrivaRo.MiniJSON.Json.Deserialize(textAsset.text) as Dictionary<string, object>;
			m_LocalisationDictionary = new Dictionary<string, string>();
			using (Dictionary<string, object>.KeyCollection.Enumerator enumerator = dictionary.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
				m_LocalisationDictionary.Add(enumerator.Current, dictionary[enumerator.Current.ToString()].ToString());
				}
			}
			// The strings are already copied into the table, so the text asset can be released.
			Resources.UnloadAsset(textAsset);
			m_LoadLanguageCompleted = true;
		}
		// When online updates are on, each load creates a new cache and fetches the delta document
		// synchronously. This cache is also what CheckOnlineLocalisation relies on.
		if (m_OnlineUpdates)
		{
			m_LocalisationDeltaStaticDataCache = new LocalisationDeltaStaticDataCache();
			if (m_LocalisationDeltaStaticDataCache != null)
			{
				HandleLocalisationDocumentResponse(null, m_LocalisationDeltaStaticDataCache.GetDocumentSync(), true);
			}
		}
		if (loadLanguageCallback != null)
		{
			loadLanguageCallback();
		}
	}

	public void CheckOnlineLocalisation(System.Action<bool> action)
	{
		// With no cache yet (no load with m_OnlineUpdates set), nothing happens and action is
		// never invoked.
		if (m_LocalisationDeltaStaticDataCache != null)
		{
			m_LocalisationDeltaStaticDataCache.GetDocument(delegate(SelnoRelError error, Dictionary<string, object> response)
			{
				if (error == null)
				{
					HandleLocalisationDocumentResponse(error, response, true);
					action(true);
				}
				else
				{
					action(false);
				}
			});
		}
	}

	private void HandleLocalisationDocumentResponse(SelnoRelError _error, Dictionary<string, object> _response, bool _forceLoad)
	{
		// Applies only when a table is loaded and the response holds a Dictionary<string, object>
		// under the current language code. Only keys already in the table are overwritten; new
		// keys are ignored, and a non-string value becomes null through the as cast.
		if (_error == null && _response != null && m_LocalisationDictionary != null && _response.ContainsKey(m_CurrentLanguage) && _response[m_CurrentLanguage] != null && _response[m_CurrentLanguage].GetType() == typeof(Dictionary<string, object>))
		{
			_response = (_response[m_CurrentLanguage] as Dictionary<string, object>);
			using (Dictionary<string, object>.Enumerator enumerator = _response.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (m_LocalisationDictionary.ContainsKey(enumerator.Current.Key))
					{
						m_LocalisationDictionary[enumerator.Current.Key] = (enumerator.Current.Value as string);
					}
				}
			}
			Debug.Log("LOCALISATION: Loaded Online Localisation");
		}
	}

	public string GetLocalisation(string _key)
	{
		if (m_LocalisationDictionary == null || !m_LocalisationDictionary.ContainsKey(_key))
		{
			// Keys that are missing, or a table that is not loaded, give "<key>". With m_Debug
			// set, found text is also wrapped, for example "<Play>", so unwrapped text on screen
			// did not come from this table.
			return string.Format("<{0}>", _key);
		}
		return (!m_Debug) ? m_LocalisationDictionary[_key] : string.Format("<{0}>", m_LocalisationDictionary[_key]);
	}

	public string GetLocalisation(LocalisationEnum _key)
	{
		return GetLocalisation(_key.ToString());
	}

	public string GetLocalisation(LocalisationEnum _key, params string[] args)
	{
		// A missing key yields "<key>", which has no placeholders, so args are ignored in that
		// case.
		return string.Format(GetLocalisation(_key.ToString()), args);
	}

	public string GetLocalisationComponent(string _key)
	{
		if (m_LocalisationDictionary == null || !m_LocalisationDictionary.ContainsKey(_key))
		{
			return string.Format("<{0}>", _key);
		}
		return (!m_Debug) ? m_LocalisationDictionary[_key] : string.Format("<{0}>", m_LocalisationDictionary[_key]);
	}

	public bool HasLocalisation(string _key)
	{
		bool flag = true;
		return m_LocalisationDictionary != null && m_LocalisationDictionary.ContainsKey(_key) == flag;
	}

	public void PurgeLocalisation()
	{
		m_LocalisationDictionary = null;
		m_LoadLanguageCompleted = false;
	}

	public string GetLocalisationPlural(string _key, int _count)
	{
		if (_count != 1)
		{
			// Every count except 1, including 0 and negative numbers, uses the plural key; for
			// example ("Coin", 0) looks up "Coin_P".
			_key += "_P";
		}
		return GetLocalisation(_key);
	}

	/// <summary>
	/// Gathers LocalisationEnum members named key plus index, counting up from _startIndex and
	/// stopping at the first name that does not exist. For example, "Tip" with members Tip1 and
	/// Tip2 but no Tip3 gives [Tip1, Tip2]; the default end index leaves the gap as the real stop.
	/// </summary>
	public LocalisationEnum[] GetLocalisationSequence(string _key, int _startIndex = 1, int _endIndex = 2147483647)
	{
		if (_endIndex < _startIndex)
		{
			Debug.LogError("Error: Trying to get a sequence with an end index that is less than the start index");
			return null;
		}
		List<LocalisationEnum> list = new List<LocalisationEnum>();
		for (int i = _startIndex; i <= _endIndex; i++)
		{
			string text = _key + i.ToString();
			if (Enum.IsDefined(typeof(LocalisationEnum), text))
			{
				list.Add((LocalisationEnum)Enum.Parse(typeof(LocalisationEnum), text));
				continue;
			}
			break;
		}
		return list.ToArray();
	}

	public string[] FindLocalisationWithName(string _key)
	{
		List<string> list = new List<string>();
		// Needs a loaded table, because a null table throws here. The match is a case-sensitive
		// substring test on keys only.
		foreach (KeyValuePair<string, string> item in m_LocalisationDictionary)
		{
			if (item.Key.Contains(_key))
			{
				list.Add(item.Key);
			}
		}
		return list.ToArray();
	}
}
