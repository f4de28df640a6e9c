using System.Collections.Generic;

namespace BrivaRo.Metrics
{
    public abstract class MetricsModule
    {
        //----------------------------------------------------------
        //                         PUBLIC MEMBERS
        //----------------------------------------------------------
        public abstract void Init(Dictionary<string, object> lInitParams = null);

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later edits to that list change what
        /// passes; null rejects every category.
        /// </summary>
        public void SetCategoryFilter(List<string> lFilterList)
        { m_FilterList = lFilterList; }

        /// <summary>
        /// Exact, case-sensitive match; with no filter set, this returns false for every category.
        /// </summary>
        public bool CanLogEventCategory(string lEventCategory)
        { return m_FilterList != null && m_FilterList.Contains(lEventCategory); }

        public abstract void ApplicationPaused(bool lPausedState);

        public abstract void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams);

        public abstract void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature);

        public abstract void Dispose();

        //----------------------------------------------------------
        //                         PRIVATE MEMBERS
        //----------------------------------------------------------
        private List<string> m_FilterList;
    }
}
