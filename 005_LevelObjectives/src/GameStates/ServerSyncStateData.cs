// ServerSyncState.cs
//
// Obtains content from the FN cache and updates the running asset cache
//

namespace GameStates
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "ServerSyncState.asset", menuName = "GameStates/ServerSyncState")]
	public class ServerSyncStateData : GameStateDataBase
	{
		/// <summary>
		/// Cap, in seconds, on the extra wait after the track has loaded.
		/// </summary>
		public float MinimumDisplayTime = 1f;
	}//ServerSyncStateData
}//GameStates
