/*
 * A one-shot tutorial step. On enable it has the nearest TutorialMgr record the enclosing Tutorial
 * as complete, then it reports complete at once, so Tutorial.Update moves past it in the same
 * call.
 */
using UnityEngine;

namespace FFTutorial
{
    public class TutSaveTutorialAsComplete : TutorialState
    {
        public override void OnEnable()
        {
            // The search includes this object and inactive parents; the first match is the nearest
            // Tutorial above this step.
            Tutorial tutorial	=GetComponentsInParent<Tutorial>(true)[0];
            Debug.Log("Marking tutorial as complete: " + tutorial.name);

            TutorialMgr tutorialMgr	=GetComponentsInParent<TutorialMgr>(true)[0];
            tutorialMgr.MarkTutorialComplete(tutorial);
        }
        public override void OnDisable()
        {
        }
        public override bool IsComplete()
        {
            return(true);
        }
        public override string GetDefaultName()
        {
            return("|Save Tutorial|");
        }
        protected override void Update()
        {
        }
    }
}
