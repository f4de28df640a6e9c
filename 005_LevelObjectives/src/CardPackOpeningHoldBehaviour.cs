/*
 * Animator state behaviour that runs a callback assigned from code each time its state is entered.
 * With none assigned, entering does nothing.
 */
using UnityEngine;

public class CardPackOpeningHoldBehaviour : StateMachineBehaviour {
    #region Variables
    public System.Action m_OnStateEnterAction;
    #endregion

    #region Overrides
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (m_OnStateEnterAction != null) {
            m_OnStateEnterAction();
        }
    }
    #endregion
}
