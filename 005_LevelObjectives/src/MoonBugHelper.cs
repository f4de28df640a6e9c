using UnityEngine;

public class MoonBugHelper 
{
	// New version to control to the ability to send messages to the console.  This prevents redundant output
	// as well as allows turning the console log off while it is establised enough that it can still spool
	// up and manage the logs.
	public const bool LogToConsole = false;

	/// <summary>
	/// By default output goes to MoonBug only, with console echo controlled by LogToConsole; the
	/// override sends it to the Unity console instead, where context is used.
	/// </summary>
	public static void Log(string message, Object context = null, bool overrideLogToMoonBugWithLogToConsole = false)
	{
		if (overrideLogToMoonBugWithLogToConsole)
		{
			Debug.Log(message, context);
		}
		else
		{
			MoonBug.Log(message, LogToConsole);
		}
	}

	/// <summary>
	/// Same routing as Log.
	/// </summary>
	public static void LogWarning(string message, Object context = null, bool overrideLogToMoonBugWithLogToConsole = false)
	{
		if (overrideLogToMoonBugWithLogToConsole)
		{
			Debug.LogWarning(message, context);
		}
		else
		{
			MoonBug.LogWarning(message, LogToConsole);
		}
	}

	/// <summary>
	/// Same routing as Log.
	/// </summary>
	public static void LogError(string message, Object context = null, bool overrideLogToMoonBugWithLogToConsole = false)
	{
		if (overrideLogToMoonBugWithLogToConsole)
		{
			Debug.LogError(message, context);
		}
		else
		{
			MoonBug.LogError(message, LogToConsole);
		}
	}
}
