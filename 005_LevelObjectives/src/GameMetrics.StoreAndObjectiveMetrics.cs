using System.Collections.Generic;

public partial class GameMetrics
{
    sealed partial class StoreMetric
    {
        /// <summary>
        /// A purchase the player could not afford; it stays pending until the store reports back.
        /// </summary>
        void OnPurchaseStarted(SelnoRelClient.Store.Core.StoreItem item)
        {
            m_currentItem = item;
            m_pendingPurchases.Push(new PurchaseRecord { Item = item });
        }

        /// <summary>
        /// Completes the latest pending purchase; a report with nothing pending is ignored.
        /// </summary>
        void OnPurchaseFinished(SelnoRelClient.Store.Core.StoreItem item, bool success)
        {
            if (m_pendingPurchases.Count == 0)
                return;

            PurchaseRecord record = m_pendingPurchases.Pop();
            record.IsComplete = true;
            record.WasSuccessful = success;
            m_completedPurchases.Add(record);

            m_currentItem = (m_pendingPurchases.Count > 0) ? m_pendingPurchases.Peek().Item : null;
        }
    }

    sealed partial class ObjectiveMetric
    {
        /// <summary>
        /// Sends the level's objective counts once; later calls for the same level send nothing.
        /// </summary>
        public void OnLevelResultStateWillShow(LevelResults levelResults)
        {
            if (IsReported)
                return;

            m_levelResults = levelResults;
            for (int i = 0; i < levelResults.AllObjectives.Count; ++i) {
                if (levelResults.AllObjectives[i].Definition.IsBonusObjective)
                    ++m_bonusCount;
                else
                    ++m_objectiveCount;
            }
            m_completedCount = levelResults.CompletedObjectives.Count;

            var parms = new Dictionary<string, string>();
            parms.Add("objectiveCount", m_objectiveCount.ToString());
            parms.Add("bonusCount", m_bonusCount.ToString());
            parms.Add("completedCount", m_completedCount.ToString());
            MetricsManager.LogEventWithParameters("level_objectives_result", parms);

            IsReported = true;
        }

        void Reset()
        {
            m_objectiveCount = 0;
            m_completedCount = 0;
            m_bonusCount = 0;
            m_levelResults = null;
            IsReported = false;
        }
    }
}
