// Stand-in for the engine's AsyncOperation: a load that the frame loop completes.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            // Only 0 or 1, unlike Unity's gradual progress.
            get { return m_IsDone ? 1f : 0f; }
        }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            if (completed != null)
            {
                completed(this);
            }
        }
    }
}
