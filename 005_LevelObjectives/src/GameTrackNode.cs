using System;
using Object = UnityEngine.Object;
using UnityEngine;
using Random = UnityEngine.Random;

	/// <summary>
	/// This class holds onto the track building state and info required to represent it's game data.
	/// Creation, loading, editing of track layers is handled by the superclass but extended here for cases
	/// where gameplay specific information requires storing and processing at runtime that an editor may not need or be able to handle.
	/// </summary>
   
	public class GameTrackNode : TrackNode
	{
		/// <summary>
		/// for ease, duplication of 'base' method with better return value.
		/// </summary>
		public GameTrackNodeLayerMgr GetLayerMgr(LayerMgrId id)
		{
			// The cast throws if the base returns a manager that is not a GameTrackNodeLayerMgr.
			return (GameTrackNodeLayerMgr)base.GetLayerMgr(id);
		}//GetLayerMgr


	}// GameTrackNode

    [Serializable]
    public class GameTrackNodeData
    {
    }
