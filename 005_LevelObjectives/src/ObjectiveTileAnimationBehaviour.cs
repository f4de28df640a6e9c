/*
 * An animator state behaviour whose state exit, handled by its base class, ObjectiveTileDemo
 * subscribes to.
 */
using UnityEngine;

public class ObjectiveTileAnimationBehaviour : FFStateMachineBehaviourBase
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
    }
}
