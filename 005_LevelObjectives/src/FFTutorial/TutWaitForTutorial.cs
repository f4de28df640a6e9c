/*
 * A tutorial step that waits on another tutorial, found by name through the nearest TutorialMgr.
 * It completes once that tutorial is running or once it is not running, depending on m_Mode.
 */
using UnityEngine;

namespace FFTutorial
{
    public class TutWaitForTutorial : TutorialState
    {
        private enum WaitMode
        {
            NotRunning,
            Running,
        }
        [SerializeField] private WaitMode 	m_Mode;
        [SerializeField] private string m_TutorialName;
        
        private Tutorial m_Tutorial;

        private bool m_IsComplete;

        public override void OnEnable()
        {
            TutorialMgr tutorialMgr	=GetComponentsInParent<TutorialMgr>(true)[0];
            
            TutorialMgr.TutorialEntry tutorialEntry =tutorialMgr.FindTutorialEntryByTutorialName(m_TutorialName);
            if(tutorialEntry == null)
            {
                Debug.LogError("Error, failed to find tutorial entry in TutorialData: " + m_TutorialName, gameObject);
                return;
            }

            // The tutorial is looked up once on enable; IsComplete then reads its IsRunning live
            // on every poll.
            m_Tutorial	=tutorialEntry.Tutorial;
        }
        public override void OnDisable()
        {
        }
        protected override void Update()
        {
        }
        public override bool IsComplete()
        {
			// A tutorial that was never begun also counts as not running, because its running flag
			// starts out false.
			if(m_Mode == WaitMode.NotRunning)
			{
				return(m_Tutorial.IsRunning == false);
			}
			if(m_Mode == WaitMode.Running)
			{
				return(m_Tutorial.IsRunning);
			}
			// Reached only when the serialized mode holds a value other than the two enum members.
			throw new System.NotImplementedException("Invalid Wait Mode: "+m_Mode);
        }
        public override string GetDefaultName()
        {
            return("|Wait For Tutorial|");
        }
    }
}
