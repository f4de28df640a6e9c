// Stand-in for the engine's Debug: logs to standard error through Debug.unityLogger; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly ILogger s_Logger = new Logger(new DebugLogHandler());

        public static ILogger unityLogger
        {
            get { return s_Logger; }
        }

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message)
        {
            s_Logger.Log(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            s_Logger.Log(LogType.Log, message, context);
        }

        public static void LogFormat(string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Log, format, args);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Log, context, format, args);
        }

        public static void LogWarning(object message)
        {
            s_Logger.Log(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            s_Logger.Log(LogType.Warning, message, context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Warning, format, args);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Warning, context, format, args);
        }

        public static void LogError(object message)
        {
            s_Logger.Log(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            s_Logger.Log(LogType.Error, message, context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Error, format, args);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            s_Logger.LogFormat(LogType.Error, context, format, args);
        }

        public static void LogException(Exception exception)
        {
            s_Logger.LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            s_Logger.LogException(exception, context);
        }

        public static void LogAssertion(object message)
        {
            s_Logger.Log(LogType.Assert, message);
        }

        public static void LogAssertion(object message, Object context)
        {
            s_Logger.Log(LogType.Assert, message, context);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, (object)"Assertion failed");
            }
        }

        public static void Assert(bool condition, Object context)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, (object)"Assertion failed", context);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, message);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, (object)message);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, message, context);
            }
        }

        public static void Assert(bool condition, string message, Object context)
        {
            if (!condition)
            {
                s_Logger.Log(LogType.Assert, (object)message, context);
            }
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                s_Logger.LogFormat(LogType.Assert, format, args);
            }
        }

        public static void AssertFormat(bool condition, Object context, string format, params object[] args)
        {
            if (!condition)
            {
                s_Logger.LogFormat(LogType.Assert, context, format, args);
            }
        }

        public static void Break()
        {
        }

        public static void ClearDeveloperConsole()
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
        {
        }
    }
}
