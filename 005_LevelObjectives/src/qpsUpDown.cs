/*
 * Quarter-pipe state that always flips the game's forwards mode when it ends, before the base end
 * logic runs.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName="QPS/Up-Down")]
public class qpsUpDown : QuarterPipeState
{
    public override void EndState()
    {
        SingletonMonoBehaviour<GameController>.Instance.SetForwardsMode(!SingletonMonoBehaviour<GameController>.Instance.ForwardsMode, false, true);
        base.EndState();
    }
}
