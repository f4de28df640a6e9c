/*
 * Shared logger, created on first access, that forwards messages to a replaceable log handler. The
 * handler is Unity's default logger unless Logger is reassigned. Each method logs at a fixed
 * level, with or without a context object.
 */
using UnityEngine;

public class TrackLogger
{
    private static TrackLogger m_Instance;
    public bool IsDebugEnabled = true;

    /// <summary>
    /// The constructor is public, so separate instances can exist alongside the one Instance
    /// creates.
    /// </summary>
    public TrackLogger()
    {
        this.Logger = Debug.unityLogger;
    }

    public static TrackLogger Instance
    {
        get
        {
            if (TrackLogger.m_Instance == null)
                TrackLogger.m_Instance = new TrackLogger();
            return TrackLogger.m_Instance;
        }
    }

    public ILogHandler Logger { get; set; }

    /// <summary>
    /// The message is passed as a format argument, so braces in it are logged as written.
    /// </summary>
    public void Log(string message) => this.Logger.LogFormat(LogType.Log, null, "{0}", message);

    public void LogWarning(string message) => this.Logger.LogFormat(LogType.Warning, null, "{0}", message);

    public void LogError(string message) => this.Logger.LogFormat(LogType.Error, null, "{0}", message);

    /// <summary>
    /// The context overloads pass the object on to the handler alongside the message.
    /// </summary>
    public void Log(string message, Object context)
    {
        this.Logger.LogFormat(LogType.Log, context, "{0}", message);
    }

    public void LogWarning(string message, Object context)
    {
        this.Logger.LogFormat(LogType.Warning, context, "{0}", message);
    }

    public void LogError(string message, Object context)
    {
        this.Logger.LogFormat(LogType.Error, context, "{0}", message);
    }
}
