/*
 * While the player overlaps this trigger and is on the ground, and an active PlayLevelState has
 * CurrentOvertime above 0, it ends any balance and banks the combo as not bailed.
 */
using UnityEngine;
using GameStates;

public class SafeComboEndTrigger : MonoBehaviour 
{
    //Have to track these states as OnTriggerEnter and Exit are triggered when the world changes position.
    private PlayLevelState activeState = null;

    /// <summary>
    /// Set by the latest enter and cleared by the latest exit, whichever collider caused it; Update
    /// polls it every frame.
    /// </summary>
    private bool overlapCollider = false;

    void OnTriggerEnter(Collider other)
    {
        overlapCollider = true;
    }

    void OnTriggerExit(Collider other)
    {
        overlapCollider = false;
    }
    void Update()
    {
#pragma warning disable 618
        if (overlapCollider)
        {
            PlayLevelState pls = SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.PlayLevelState>();
            if (pls != null)
            {
                if (SingletonMonoBehaviour<PlayerController>.Instance.OnGround)
                {
                    if (pls.CurrentOvertime > 0f)
                    {
                        SingletonMonoBehaviour<TrickController>.Instance.TryEndBalance();
                        SingletonMonoBehaviour<ScoreController>.Instance.EndCombo(false);
                    }
                }
            }
        }
#pragma warning restore 618
    }
}
