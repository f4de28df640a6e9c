/*
 * Static logging and assert helpers. Most are marked [Conditional], so calls to them compile away
 * unless the caller defines the symbol. Several assert overloads have empty bodies and do nothing
 * even when compiled.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class DebugUtil
{
	public static bool enabled
	{
		get
		{
			// Always false, whatever symbols are defined.
			return false;
		}
	}
	[Conditional("DEBUG")]
	public static void Assert(bool condition, string message = "", UnityEngine.Object context = null)
	{
	}
	[Conditional("DEBUG")]
	public static void Assert(bool condition, Exception exception, UnityEngine.Object context)
	{
		if (!condition)
		{
			// Logs first, then rethrows the same exception object. Calling code sees the original
			// exception, not a wrapper.
			Debug.LogError(jf.axu(375770616) + exception.Message, context);
			throw exception;
		}
	}
	[Conditional("DEBUG")]
	public static void AssertLog(bool condition, string message, UnityEngine.Object context = null)
	{
		if (!condition)
		{
			Debug.LogError(jf.axu(375770562) + message, context);
		}
	}
	[Conditional("DEBUG")]
	public static void AssertLog(bool condition, UnityEngine.Object context = null)
	{
		if (!condition)
		{
			Debug.LogError(jf.axu(375770539), context);
		}
	}
	[Conditional("LOGLEVEL_INFO")]
	public static void Log(string message, UnityEngine.Object context = null)
	{
		Debug.Log(message, context);
	}
	/// <summary>
	/// Two Conditional attributes mean calls are kept if either symbol is defined.
	/// </summary>
	[Conditional("LOGLEVEL_WARNING"), Conditional("LOGLEVEL_INFO")]
	public static void LogWarning(string message, UnityEngine.Object context = null)
	{
		Debug.LogWarning(message, context);
	}
	/// <summary>
	/// Not conditional, so every build keeps these calls. Output goes to MoonBug, not to Unity's
	/// Debug.LogError, and the context argument is ignored.
	/// </summary>
	public static void LogError(string message, UnityEngine.Object context = null)
	{
		MoonBug.LogError(message, false);
	}
	[Conditional("DEBUG")]
	public static void Assert(this GameObject go, bool condition, string message = "", UnityEngine.Object context = null)
	{
	}
	[Conditional("DEBUG")]
	public static void Assert(this Component comp, bool condition, string message = "", UnityEngine.Object context = null)
	{
	}
	[Conditional("DEBUG")]
	public static void Todo(string message = "")
	{
		Debug.LogError(jf.axu(375770546) + message);
	}
	[Conditional("DEBUG")]
	public static void Todo(bool placeHolder, string message)
	{
	}
}
