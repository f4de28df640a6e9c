/*
 * Supplies the track system with game objects: it keeps the TrackController given at construction
 * and builds each track node and layer manager as a new GameObject carrying GameTrackNode or
 * GameTrackNodeLayerMgr.
 */
using System;

using Object = UnityEngine.Object;
using UnityEngine;

	public class GameTrackServiceProvider : TrackServiceProvider
	{
		private TrackController _trackController;

		public TrackController TrackController { get { return _trackController; } }

		public GameTrackServiceProvider(TrackController trackController)
		{
			SetTrackController(trackController);
		}//GameTrackServiceProvider

		void SetTrackController(TrackController trackController)
		{
			_trackController = trackController;
		}//SetTrackController

		public override TrackNode CreateTrackNode()
		{
			// Each call makes a fresh scene object; the caller receives the component and is
			// responsible for its GameObject.
			var trackNode = new GameObject("TrackNode");
			return trackNode.AddComponent<GameTrackNode>();
		}//CreateTrackNode

		public override TrackNodeLayerMgr CreateTrackNodeLayerMgr()
		{
			var trackNode = new GameObject("TrackNodeLayerMgr");
			return trackNode.AddComponent<GameTrackNodeLayerMgr>();
		}//CreateTrackNodeLayerMgr
	}//GameTrackServiceProvider
