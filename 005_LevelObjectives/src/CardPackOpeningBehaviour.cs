/*
 * Animator state behaviour whose enter and exit overrides only forward to
 * FFStateMachineBehaviourBase, adding nothing of their own.
 */
using UnityEngine;

public class CardPackOpeningBehaviour : FFStateMachineBehaviourBase {
    #region Overrides
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateExit(animator, stateInfo, layerIndex);
    }
    #endregion
}
