using UnityEngine;

public class RespawnTriggerTrackView : TriggerObjectTrackView
{
    /// <summary>
    /// The floor under the trigger: its centre lowered by half the trigger's height.
    /// </summary>
    public Vector3 GetRespawnPoint()
    {
        return _transform.position + _transform.rotation * new Vector3(0f, -0.5f * data.size.y, 0f);
    }
}
