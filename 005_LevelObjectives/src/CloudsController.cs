/*
 * Cloud height rises linearly with this object's y, e.g. base 10, factor 0.5 and y 40 give 30.
 */
using UnityEngine;

public class CloudsController : SingletonMonoBehaviour<CloudsController>
{
    [SerializeField]
    private float m_BaseHeight;

    [SerializeField]
    private float m_HeightFactor;

    public float CloudHeight => m_BaseHeight + base.transform.position.y * m_HeightFactor;
}
