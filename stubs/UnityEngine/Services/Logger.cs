// Stand-in for the engine's Logger: filters by LogType and passes messages to its ILogHandler.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Logger : ILogger
    {
        private const string kTagFormat = "{0}: {1}";

        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            this.logEnabled = true;
            this.filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; }

        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
        {
            if (this.logEnabled)
            {
                if (logType == LogType.Exception)
                {
                    return true;
                }
                if (this.filterLogType != LogType.Exception)
                {
                    return logType <= this.filterLogType;
                }
            }
            return false;
        }

        public void Log(LogType logType, object message)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, null, "{0}", GetString(message));
            }
        }

        public void Log(LogType logType, object message, Object context)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, context, "{0}", GetString(message));
            }
        }

        public void Log(LogType logType, string tag, object message)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, null, kTagFormat, tag, GetString(message));
            }
        }

        public void Log(LogType logType, string tag, object message, Object context)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, context, kTagFormat, tag, GetString(message));
            }
        }

        public void Log(object message)
        {
            this.Log(LogType.Log, message);
        }

        public void Log(string tag, object message)
        {
            this.Log(LogType.Log, tag, message);
        }

        public void Log(string tag, object message, Object context)
        {
            this.Log(LogType.Log, tag, message, context);
        }

        public void LogWarning(string tag, object message)
        {
            this.Log(LogType.Warning, tag, message);
        }

        public void LogWarning(string tag, object message, Object context)
        {
            this.Log(LogType.Warning, tag, message, context);
        }

        public void LogError(string tag, object message)
        {
            this.Log(LogType.Error, tag, message);
        }

        public void LogError(string tag, object message, Object context)
        {
            this.Log(LogType.Error, tag, message, context);
        }

        public void LogFormat(LogType logType, string format, params object[] args)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, null, format, args);
            }
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (this.IsLogTypeAllowed(logType))
            {
                this.logHandler.LogFormat(logType, context, format, args);
            }
        }

        public void LogException(Exception exception)
        {
            if (this.logEnabled)
            {
                this.logHandler.LogException(exception, null);
            }
        }

        public void LogException(Exception exception, Object context)
        {
            if (this.logEnabled)
            {
                this.logHandler.LogException(exception, context);
            }
        }

        private static string GetString(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            IFormattable formattable = message as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }
    }
}
