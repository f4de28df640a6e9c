/*
 * A tutorial step that starts another tutorial, named by m_TutorialName, through the nearest
 * TutorialMgr and waits for it. Its completion flag is set by the callback passed to
 * TryStartTutorial. If the manager refuses to start that tutorial, the step counts as complete at
 * once.
 */
using UnityEngine;

namespace FFTutorial
{
    public class TutRunTutorial : TutorialState
    {
        [SerializeField] private string m_TutorialName;
        private bool m_IsComplete;
        public override void OnEnable()
        {
            // Reset on every enable, so a step that runs again waits for a fresh completion
            // callback.
            m_IsComplete =false;
            // Finds the TutorialMgr from this object upward, including inactive ancestors, and
            // takes the first match.
            TutorialMgr tutorialMgr	=GetComponentsInParent<TutorialMgr>(true)[0];
            
            TutorialMgr.TutorialEntry tutorialEntry =tutorialMgr.FindTutorialEntryByTutorialName(m_TutorialName);
            if(tutorialEntry == null)
            {
                Debug.LogError("Error, failed to find tutorial entry in TutorialData: " + m_TutorialName, gameObject);
                return;
            }
            
            if(!tutorialMgr.TryStartTutorial(tutorialEntry, OnTutorialComplete))
            {
                Debug.LogWarning("Warning: wasn't allowed to start other tutorial from tutorial. marking as complete.", gameObject);
                m_IsComplete =true;
                return;
            }
        }
        public override void OnDisable()
        {
        }
        public override bool IsComplete()
        {
            return(m_IsComplete);
        }
        public override string GetDefaultName()
        {
            return("|RunTutorial|");
        }
        public void OnTutorialComplete(TutorialMgr.TutorialEntry tutEntry)
        {
            m_IsComplete =true;
        }
        protected override void Update()
        {
        }
    }
}
