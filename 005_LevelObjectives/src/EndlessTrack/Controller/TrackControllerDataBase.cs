/*
 * Empty asset type that declares no fields or behaviour.
 */
using UnityEngine;

namespace EndlessTrack.Controller
{
    public class TrackControllerDataBase : ScriptableObject
    {

    }
}
