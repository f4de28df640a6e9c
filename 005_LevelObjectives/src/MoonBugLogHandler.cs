using UnityEngine;
using System;

public class MoonBugLogHandler : ILogHandler
{
	private string _PrefixTag = null;
	private string _PrefixTagLong = null;
	private bool _IsTagged = false;
	private bool _LogToConsole = false;

	/// <summary>
	/// A null or empty tag means messages are not prefixed.
	/// </summary>
	public MoonBugLogHandler(string tag = null, bool logToConsole = false)
	{
		Tag = tag;
		LogToConsole = logToConsole;
	}

	public string Tag
	{
		get
		{
			return _PrefixTag;
		}
		set
		{
			_PrefixTag = value;

			// The prefix is cached so each log call needs no formatting for it; e.g. tag "UI"
			// gives "<$UI> ".
			if (string.IsNullOrEmpty(_PrefixTag))
			{
				_PrefixTagLong = null;
				_IsTagged = false;
			}
			else
			{
				_PrefixTagLong = string.Format("<${0}> ", _PrefixTag);
				_IsTagged = true;
			}
		}
	}

	public bool LogToConsole
	{
		get
		{
			return _LogToConsole;
		}
		set
		{
			_LogToConsole = value;
		}
	}

	#region ILogHandler

	/// <summary>
	/// <para>A variant of ILogger::LogException that logs an exception message.</para>
	/// </summary>
	/// <param name="exception">Runtime Exception.</param>
	/// <param name="context">Object to which the message applies.</param>
	public void LogException(Exception exception, UnityEngine.Object context)
	{
		// Context is ignored; MoonBug receives only the exception.
		MoonBug.LogException(exception, LogToConsole);
	}

	/// <summary>
	/// <para>A variant of ILogger::Log that logs a message using a specific type (unfiltered).</para>
	/// </summary>
	/// <param name="logType">The type of this message (LogType.Log for debug messages, LogType.Warning for warnings etc.).</param>
	/// <param name="context">Object to which the message applies.</param>
	/// <param name="format">The message to be logged.</param>
	/// <param name="args">Arguments referenced by the format string.</param>
	public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
	{
		string message = null;

		try
		{
			// A format string with stray braces or too few args throws here.
			message = string.Format(format, args);
		}
		catch (FormatException ex)
		{
			// In this case, we fall back to outputting a message that is closer to the native version.
			Debug.LogException(new FormatException("MoonBugLogHandler::LogFormat() " + format, ex));
			// After reporting the failure, the raw format string is logged so the message is not
			// lost.
			message = format;
		}

		if (_IsTagged)
		{
			message = _PrefixTagLong + message;
		}

		switch (logType)
		{
			case LogType.Log:
				MoonBug.Log(message, LogToConsole);
				break;

			case LogType.Warning:
				MoonBug.LogWarning(message, LogToConsole);
				break;

			case LogType.Error:
				MoonBug.LogError(message, LogToConsole);
				break;

			case LogType.Exception:
				// Exception logs arrive here as text, so they are wrapped in a new Exception and
				// lose the original stack trace.
				MoonBug.LogException(new Exception(message), LogToConsole);
				break;

			// Asserts are reported as errors.
			case LogType.Assert:
				MoonBug.LogError(message, LogToConsole);
				break;
		}
	}

	#endregion
}
