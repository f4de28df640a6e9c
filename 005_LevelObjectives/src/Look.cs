/*
 * Each frame, after Update, turns this object to face Target whenever one is assigned.
 */
using UnityEngine;

public class Look : MonoBehaviour
{
    public Transform Target;
    private Transform _transform;

    private void Start()
    {
        _transform = transform;
    }

    private void LateUpdate()
    {
        if (Target) _transform.LookAt(Target);
    }
}
