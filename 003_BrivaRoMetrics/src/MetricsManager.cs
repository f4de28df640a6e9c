using UnityEngine;

namespace BrivaRo.Metrics
{
    public class MetricsManager : SingletonMonoBehaviour<MetricsManager>
    {
        //----------------------------------------------------------
        //                         ENUMERATIONS
        //----------------------------------------------------------
        public enum LoggingMode
        {
            Verbose,
            ErrorsOnly,
            Silent
        }

        //----------------------------------------------------------
        //                         PUBLIC MEMBERS
        //----------------------------------------------------------
        public static LoggingMode LogMode
        {
            get { return m_LogMode; }
            set { m_LogMode = value; }
        }

        public const string IAP_PURCHASE_EVENT_NAME = "iap_purchase";
        public const string ITEM_NAME_PARAM = "item_name";
        public const string CURRENCY_CODE_PARAM = "currency_code";
        public const string COST_PARAM = "cost";

        /// <summary>
        /// Starts the core with an empty module list.
        /// </summary>
        public static void Init(LoggingMode lLogMode)
        {
            m_LogMode = lLogMode;
            m_Modules = new System.Collections.Generic.List<MetricsModule>();
        }

        public static void AddModule(MetricsModule lModule)
        {
            m_Modules.Add(lModule);
        }

        /// <summary>
        /// Hands the event to every module whose filter takes its category.
        /// </summary>
        public static void LogEvent(string lCategory, string lName, System.Collections.Generic.Dictionary<string, object> lParams)
        {
            if (m_Modules == null)
            {
                LogError("LogEvent before Init: " + lName);
                return;
            }
            for (int i = 0; i < m_Modules.Count; i++)
            {
                if (m_Modules[i] != null && m_Modules[i].CanLogEventCategory(lCategory))
                { m_Modules[i].LogEvent(lCategory, lName, lParams); }
            }
        }

        //----------------------------------------------------------
        //                         PRIVATE MEMBERS
        //----------------------------------------------------------
        private static System.Collections.Generic.List<MetricsModule> m_Modules;
        /// <summary>
        /// Left unset, this holds Verbose, the enum's first and default value, so every message
        /// prints until LogMode is changed.
        /// </summary>
        private static LoggingMode m_LogMode;


        /// <summary>
        /// Unity calls this on both pause and resume. Null entries in the module list are skipped
        /// so the remaining modules still get the notice.
        /// </summary>
        private void OnApplicationPause(bool lPausedState)
        {
            if (m_Modules != null)
            {
                for (int i = 0; i < m_Modules.Count; i++)
                {
                    if (m_Modules[i] != null)
                    { m_Modules[i].ApplicationPaused(lPausedState); }
                }
            }
        }
        public static void Log(string lMessage)
        {
            _InternalLog(lMessage, false);
        }

        public static void LogError(string lMessage)
        {
            _InternalLog(lMessage, true);
        }

        /// <summary>
        /// Errors print in Verbose and ErrorsOnly, plain messages only in Verbose, and Silent
        /// suppresses both.
        /// </summary>
        private static void _InternalLog(string lMessage, bool lIsError)
        {
            if (lIsError)
            {
                if (m_LogMode != LoggingMode.Silent)
                { Debug.LogError(string.Format("[Metrics] {0}", lMessage)); }
            }
            else if (m_LogMode == LoggingMode.Verbose)
            { Debug.Log(string.Format("[Metrics] {0}", lMessage)); }
        }


        private void OnDispose()
        {
            if (m_Modules != null)
            {
                for (int i = 0; i < m_Modules.Count; i++)
                {
                    if (m_Modules[i] != null)
                    { m_Modules[i].Dispose(); }
                }
            }
        }
    }
}
