/*
 * Quarter-pipe state that, when it ends, moves the player to the rig root's position and flips the
 * game's forwards mode unless IsTransfering has become true during the state.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName="QPS/Linear Transfer")]
public class qpsLinearTransfer : QuarterPipeState
{
    public override void BeginState(AnimationManager animationManager, AnimationClip playerTransition, AnimationClip whaleyTransition)
    {
        // Reset before the base begins, so a value left by an earlier run does not carry over.
        IsTransfering = false;
        base.BeginState(animationManager, playerTransition, whaleyTransition);
    }

    public override void EndState()
    {
        // The player is placed at the rig root before any change of direction.
        SingletonMonoBehaviour<PlayerController>.Instance.SetPosition(SingletonMonoBehaviour<PlayerController>.Instance.m_MiderelRigTransformRoot.position);
        if (!IsTransfering)
            SingletonMonoBehaviour<GameController>.Instance.SetForwardsMode(!SingletonMonoBehaviour<GameController>.Instance.ForwardsMode, false, true);

        base.EndState();
    }
}
