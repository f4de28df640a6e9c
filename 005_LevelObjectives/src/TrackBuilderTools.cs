/*
 * Extension method that looks for a respawn trigger at or ahead of a position. It starts from the
 * node nearest the position's z and follows one child per node. In each node it scans the
 * base-mesh layer and then the lane-item layer for respawn trigger views.
 */
using UnityEngine;
using ResourceMan;
using BrivaRo;

public static class TrackBuilderTools
{
	public static bool FindNextRespawn (this TrackBuilder _this, Vector3 position, out RespawnTriggerTrackView respawn){
		TrackNode currnode;
		float nodeDistance;
		_this.FindClosestNodeFast(position.z, out currnode, out nodeDistance);
		currnode.GetApproxLength();

		RespawnTriggerTrackView respawnInstance = null;
		float trackAdvance, respawnValue = float.MaxValue;
		for (TrackNode search = currnode; search != null; search = search.GetAnyChildNode()){
			var searchLayerArray = new TrackNode.LayerMgrId[]{
				TrackNode.LayerMgrId.BaseMesh,
				TrackNode.LayerMgrId.LaneItem
			};
			
			// Reset for each node, so a candidate from an earlier node can never be returned.
			respawnInstance = null;
			respawnValue = float.MaxValue;

			int l, i;
			for (l=0; l<searchLayerArray.Length; l++){
				var currmgr = search.GetLayerMgr(searchLayerArray[l]);
				for (i=0; i<currmgr.trackViewCount; i++){
					var trackView = currmgr.GetTrackView(i);
					if (trackView is RespawnTriggerTrackView){
						var triggerInstance = trackView as RespawnTriggerTrackView;
						var localP = triggerInstance.transform.InverseTransformPoint(position);
						trackAdvance = localP.z;

						// A positive local z means the position is already in front of the trigger
						// along its forward axis, so the trigger lies behind and is skipped.
						if (trackAdvance > 0){
							continue;
						}

						// The largest local z wins, so the nearest trigger ahead in this layer
						// is picked.
						if (respawnInstance == null || trackAdvance > respawnValue){
							respawnValue = trackAdvance;
							respawnInstance = triggerInstance;
						}
					}
				}

				// Returns after the first layer that has any candidate, so in one node a base-mesh
				// trigger wins over a lane-item one even if it is farther away.
				if (respawnInstance != null){
					respawn = respawnInstance;
					return true;
				}
			}
		}
		respawn = null;
		return false;

	}
}
