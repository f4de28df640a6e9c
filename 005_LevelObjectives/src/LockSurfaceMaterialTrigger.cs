/*
 * Locks the player's surface material while a collider under the player's root is inside, and
 * unlocks it when any collider exits.
 */
using UnityEngine;

public class LockSurfaceMaterialTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.transform.root == SingletonMonoBehaviour<PlayerController>.Instance.transform)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.SetSurfaceMaterialLock(true);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		SingletonMonoBehaviour<PlayerController>.Instance.SetSurfaceMaterialLock(false);
	}
}
