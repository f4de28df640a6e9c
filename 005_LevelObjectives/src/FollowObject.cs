/*
 * While the game runs, asks FollowManager to place this transform m_Distance along the player's
 * recorded trail on each frame.
 */
using UnityEngine;
public class FollowObject : MonoBehaviour
{
    Transform thisTransform;
    public float m_Distance;

    private void Awake()
    {
        thisTransform = transform;
    }

    void Update()
    {
        if (PlayerController.Instance.GameRunning)
        {
            FollowManager.Instance.UpdateDistance(m_Distance, thisTransform);
        }
    }
}
