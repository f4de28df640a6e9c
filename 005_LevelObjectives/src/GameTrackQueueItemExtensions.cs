using System;
using Random = UnityEngine.Random;
using UnityEngine;

	/// <summary>
	/// Extension methods for reading the game specific user data of track queue items and track nodes.
	/// </summary>
	public static class GameTrackQueueItemExtensions
	{
		/// <summary>
		/// Gets the user data of this queue item as game track node data.
		/// </summary>
		/// <param name="item">This instance.</param>
		public static GameTrackNodeData GetGameTrackNodeUserData(this TrackQueueItem item)
		{
			return item.userData as GameTrackNodeData;
		}//GetGameTrackNodeUserData

		/// <summary>
		/// Gets the user data of this track node as game track node data.
		/// </summary>
		/// <param name="item">This instance.</param>
		public static GameTrackNodeData GetGameTrackNodeUserData(this TrackNode item)
		{
			return item.userData as GameTrackNodeData;
		}//GetGameTrackNodeUserData
	}//GameTrackQueueItemExtensions
