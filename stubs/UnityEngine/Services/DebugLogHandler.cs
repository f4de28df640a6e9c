// Stand-in for the engine's native log: writes to standard error and raises Application's log events.
using System;

namespace UnityEngine
{
    internal sealed class DebugLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string message = string.Format(format, args);
            string stackTrace = (logType == LogType.Error || logType == LogType.Assert) ? Environment.StackTrace : string.Empty;
            Write(logType, message, stackTrace);
        }

        public void LogException(Exception exception, Object context)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }
            string message = exception.GetType().FullName + ": " + exception.Message;
            Write(LogType.Exception, message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType logType, string message, string stackTrace)
        {
            if (logType == LogType.Exception && stackTrace.Length > 0)
            {
                Console.Error.WriteLine("[" + logType + "] " + message + Environment.NewLine + stackTrace);
            }
            else
            {
                Console.Error.WriteLine("[" + logType + "] " + message);
            }
            Application.CallLogCallback(message, stackTrace, logType);
        }
    }
}
