// Stand-in for NGUI's Localization: a key-to-text table per language, filled from CSV text or by code, read with Get.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static Dictionary<string, string> mOldDictionary = new Dictionary<string, string>();
	static int mLanguageIndex = -1;
	static string mLanguage;

	static Localization ()
	{
		Engine.OnReset += () =>
		{
			mLanguages = new string[0];
			mDictionary = new Dictionary<string, string[]>();
			mOldDictionary = new Dictionary<string, string>();
			mLanguageIndex = -1;
			mLanguage = null;
		};
	}

	/// <summary>
	/// The language Get reads; changing it tells every UI root's objects through OnLocalize.
	/// </summary>

	static public string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage) && mLanguages.Length > 0)
			{
				mLanguage = mLanguages[0];
				mLanguageIndex = 0;
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage != value)
			{
				mLanguage = value;
				mLanguageIndex = System.Array.IndexOf(mLanguages, value);
				UIRoot.Broadcast("OnLocalize");
			}
		}
	}

	/// <summary>
	/// Sets one language's whole table.
	/// </summary>

	static public void Set (string languageName, Dictionary<string, string> dictionary)
	{
		mLanguage = languageName;
		mOldDictionary = dictionary ?? new Dictionary<string, string>();
		mLanguageIndex = System.Array.IndexOf(mLanguages, languageName);
		UIRoot.Broadcast("OnLocalize");
	}

	/// <summary>
	/// Sets one key's text in the current language.
	/// </summary>

	static public void Set (string key, string value)
	{
		string[] vals;

		if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out vals) && mLanguageIndex < vals.Length)
		{
			vals[mLanguageIndex] = value;
		}
		else mOldDictionary[key] = value;
	}

	/// <summary>
	/// Loads a table whose first row is "KEY,Language1,Language2..." and whose other rows are a key
	/// and its text in each language; quoted fields may hold commas, quotes ("") and line breaks.
	/// </summary>

	static public bool LoadCSV (string text)
	{
		List<List<string>> rows = ParseCSV(text);
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		mLanguages = header.GetRange(1, header.Count - 1).ToArray();
		mDictionary = new Dictionary<string, string[]>();

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;

			string[] vals = new string[mLanguages.Length];
			for (int i = 0; i < vals.Length; ++i)
				vals[i] = (i + 1 < row.Count) ? row[i + 1] : "";
			mDictionary[row[0]] = vals;
		}

		mLanguageIndex = System.Array.IndexOf(mLanguages, mLanguage);

		if (mLanguageIndex == -1)
		{
			mLanguage = mLanguages[0];
			mLanguageIndex = 0;
		}
		UIRoot.Broadcast("OnLocalize");
		return true;
	}

	static List<List<string>> ParseCSV (string text)
	{
		List<List<string>> rows = new List<List<string>>();
		if (string.IsNullOrEmpty(text)) return rows;

		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;

		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];

			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else quoted = false;
				}
				else field.Append(c);
			}
			else if (c == '"') quoted = true;
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				row.Add(field.ToString());
				field.Length = 0;
				rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}

		if (field.Length > 0 || row.Count > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}
		return rows;
	}

	/// <summary>
	/// The key's text in the current language, or the key itself when there is none.
	/// </summary>

	static public string Get (string key)
	{
		if (string.IsNullOrEmpty(key)) return key;

		string[] vals;
		string val;

		if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out vals) && mLanguageIndex < vals.Length)
			return vals[mLanguageIndex];

		if (mOldDictionary.TryGetValue(key, out val)) return val;
		return key;
	}

	static public bool Exists (string key)
	{
		if (string.IsNullOrEmpty(key)) return false;
		if (mLanguageIndex != -1 && mDictionary.ContainsKey(key)) return true;
		return mOldDictionary.ContainsKey(key);
	}
}
