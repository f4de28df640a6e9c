/*
 * Empty abstract asset type that each state holds as its data.
 */
using UnityEngine;

namespace EndlessTrack.Controller
{
    public abstract class TrackControllerStateData : ScriptableObject
    {
    }
}
