/*
 * Marks string fields that hold a TrackParticleMgr effect name.
 */
using UnityEngine;

public class TrackParticleName : PropertyAttribute
{
}
