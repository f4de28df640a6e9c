using System;
using UnityEngine;

/// <summary>
/// Movement and control tuning of an endless runner. FFEndlessRunnerBase takes the first entry of
/// its list when it starts; gravity applied to the runner is m_Gravity times m_Mass.
/// </summary>
[Serializable]
public class ControlSettings
{
    [Header( "~ Velocity ~" )]
    public float m_MinVelocity = 5f;
    public float m_MaxVelocity = 10f;
    public float m_Acceleration = 5f;
    public float m_Deceleration = 5f;
    public float m_Drag = 5f;

    [Header( "~ Jumping ~" )]
    public float m_JumpForce = 60f;
    public float m_Mass = 1f;
    public float m_Gravity = 30f;

    [Header( "~ Lanes ~" )]
    public float m_LaneWidth = 2f;

    /// <summary>
    /// Distance travelled for one point of distance score; 0 gives no distance score.
    /// </summary>
    [Header( "~ Score ~" )]
    public float m_DistancePerPoint;

    [Header( "~ Sounds ~" )]
    public AudioPoolClip m_AudioJump;
}
