using UnityEngine;

/// <summary>
/// Track trigger broadcaster.
/// </summary>
public class TrackTriggerBroadcaster : MonoBehaviour {
	
	
}
