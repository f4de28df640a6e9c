using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// The in-game debug console and log sink. Logs go to the engine's Debug; the console's functions,
/// toggles and text lines are kept in registries that whoever shows the console lists.
/// </summary>
public class MoonBug : MonoBehaviour
{
	public delegate void CustomFunctionCallback();
	public delegate void CustomToggleCallback(bool value);

	public enum eBehaviors
	{
		Uninitialized,
		Initialized,
	}

	public enum LogColor
	{
		grey,
	}

	/// <summary>
	/// The tag of event trigger objects.
	/// </summary>
	public const string kTagEvent = "Event";

	/// <summary>
	/// A console button: running it calls its callback.
	/// </summary>
	public class Function
	{
		public int Id;
		public string Name;
		public CustomFunctionCallback Callback;
	}

	/// <summary>
	/// A console switch: Set stores the new value and calls its callback with it.
	/// </summary>
	public class Toggle
	{
		public int Id;
		public string Name;
		public bool Value;
		public CustomToggleCallback Callback;

		public void Set(bool value)
		{
			Value = value;
			if (Callback != null)
			{
				Callback(value);
			}
		}
	}

	public eBehaviors m_State;

	private static MoonBug s_Instance;
	private static int s_NextId;
	private static List<Function> s_Functions = new List<Function>();
	private static List<Toggle> s_Toggles = new List<Toggle>();
	private static SortedDictionary<int, string> s_CustomText = new SortedDictionary<int, string>();
	private static SortedDictionary<string, string> s_ApplicationData = new SortedDictionary<string, string>();

	public static ReadOnlyCollection<Function> Functions
	{
		get { return s_Functions.AsReadOnly(); }
	}

	public static ReadOnlyCollection<Toggle> Toggles
	{
		get { return s_Toggles.AsReadOnly(); }
	}

	/// <summary>
	/// The text lines set by CustomText, by line number.
	/// </summary>
	public static IDictionary<int, string> CustomTextLines
	{
		get { return new ReadOnlyDictionary<int, string>(s_CustomText); }
	}

	/// <summary>
	/// The application data lines of the console's header, by their slot, metric or colour.
	/// </summary>
	public static IDictionary<string, string> ApplicationDataLines
	{
		get { return new ReadOnlyDictionary<string, string>(s_ApplicationData); }
	}

	private void Awake()
	{
		s_Instance = this;
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	/// <summary>
	/// Shows the console: its component is enabled.
	/// </summary>
	public static void Show()
	{
		if (s_Instance != null)
		{
			s_Instance.enabled = true;
		}
	}

	// Logging. The console has no screen of its own here, so every entry goes to the engine's
	// Debug, whether or not write_to_unity_console asks for it.

	public static void Log(string message, bool write_to_unity_console = false)
	{
		Debug.Log(message);
	}

	public static void LogWarning(string message, bool write_to_unity_console = false)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message, bool write_to_unity_console = false)
	{
		Debug.LogError(message);
	}

	public static void LogException(Exception exception, bool write_to_unity_console = false)
	{
		Debug.LogException(exception);
	}

	// Application data: the lines at the top of the console, each in its slot.

	public static void ApplicationData(int slot, string text)
	{
		SetApplicationData(slot.ToString(), text);
	}

	public static void ApplicationData(BuildMetricsData.eMetrics metric, string text)
	{
		SetApplicationData(metric.ToString(), text);
	}

	public static void ApplicationData(LogColor colour, string text)
	{
		SetApplicationData(colour.ToString(), text);
	}

	private static void SetApplicationData(string key, string text)
	{
		s_ApplicationData[key] = text;
		Debug.Log(text);
	}

	/// <summary>
	/// Sets a line of free text on the console; it is rewritten often, so it is not logged.
	/// </summary>
	public static void CustomText(int line, string text)
	{
		s_CustomText[line] = text;
	}

	// Functions and toggles. An id of -1 adds a new entry; the id of an existing entry replaces
	// its name and callback. The id is returned so the caller can replace or remove the entry later.

	public static int AddFunction(int id, string name, CustomFunctionCallback callback)
	{
		Function function = s_Functions.Find(f => f.Id == id);
		if (function == null)
		{
			function = new Function { Id = id < 0 ? NewId() : id };
			s_Functions.Add(function);
		}
		function.Name = name;
		function.Callback = callback;
		return function.Id;
	}

	public static void RemoveFunction(int id)
	{
		s_Functions.RemoveAll(f => f.Id == id);
	}

	public static int AddToggle(int id, string name, bool value, CustomToggleCallback callback)
	{
		Toggle toggle = s_Toggles.Find(t => t.Id == id);
		if (toggle == null)
		{
			toggle = new Toggle { Id = id < 0 ? NewId() : id };
			s_Toggles.Add(toggle);
		}
		toggle.Name = name;
		toggle.Value = value;
		toggle.Callback = callback;
		return toggle.Id;
	}

	private static int NewId()
	{
		// Ids given by callers are skipped, so a new entry never takes one.
		while (s_Functions.Exists(f => f.Id == s_NextId) || s_Toggles.Exists(t => t.Id == s_NextId))
		{
			s_NextId++;
		}
		return s_NextId++;
	}
}
