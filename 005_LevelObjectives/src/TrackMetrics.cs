/*
 * Fills string-keyed metric dictionaries with the player's position on the track. AddTrackData
 * finds the node nearest the position and writes flat entries for it. It also builds a second
 * dictionary of position, distance and layer names, and stores that as serialised JSON under one
 * key. AddLayerInfo is the shared naming helper.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.MiniJSON;

public class TrackMetrics
{
	public class TrackPositionJSON
	{
		public string layer;
		public string config;
		public string track;

		public string lane;
		public float laneTf;

		public Vector3 laneOffset;

		/// <summary>
		/// Appends six values under fixed keys in a fixed order; the instance overload forwards its
		/// own fields, so both overloads write the same keys.
		/// </summary>
		public static void CreateJSON(JSONBuilder builderInstance, string layer, string config, string track,
			string lane, float laneTf, Vector3 laneOffset)
		{
			builderInstance.AppendValue("layer", layer);
			builderInstance.AppendValue("config", config);
			builderInstance.AppendValue("track", track);
			builderInstance.AppendValue("lane", lane);
			builderInstance.AppendValue("laneTf", laneTf);
			builderInstance.AppendValue("laneOffset", laneOffset);
		}

		public void CreateJSON(JSONBuilder builderInstance)
		{
			CreateJSON(builderInstance, this.layer, this.config, this.track, this.lane, this.laneTf, this.laneOffset);
		}
	}

	public static void AddTrackData(Dictionary<string, string> metric, Vector3 posCameraToTrackSpace,
		float calculateDistanceFromTrackEnd, TrackBuilder trackBuilder)
	{
		TrackNode trackNode;
		float num;
		trackBuilder.FindClosestNodeFast(posCameraToTrackSpace.z, out trackNode, out num);
		// Converts to the closest node's local space, so z is measured from that node's origin;
		// the cast truncates toward zero, e.g. 12.7 becomes "12".
		Vector3 vector = trackNode.transform.InverseTransformPoint(posCameraToTrackSpace);
		TrackNodeLayerMgr layerMgr = trackNode.GetLayerMgr(TrackNode.LayerMgrId.LaneItem);
		metric.Add("track_player_track_z", ((int)vector.z).ToString());
		metric.Add("track_current_theme", trackNode.themeContext.ToString());
		AddLayerInfo(metric, trackNode, TrackNode.LayerMgrId.LaneItem, true);

		var json_data = new Dictionary<string, string>();
		json_data.Add("track_player_position", vector.ToString());
		// "n3" gives three decimals with culture-specific group separators.
		json_data.Add("track_distance_to_end", calculateDistanceFromTrackEnd.ToString("n3"));
		AddLayerInfo(json_data, trackNode, TrackNode.LayerMgrId.LaneItem, true);
		AddLayerInfo(json_data, trackNode, TrackNode.LayerMgrId.BaseMesh, true);

		metric.Add("z_cutscene_layer_info", BrivaRo.MiniJSON.Json.Serialize(json_data));
	}

	public static void AddLayerInfo(Dictionary<string, string> metric, TrackNode node, TrackNode.LayerMgrId layerMgrId, bool includeConfigInfo)
	{
		TrackNodeLayerMgr layerMgr = node.GetLayerMgr(layerMgrId);
		string id;
		if (layerMgr.layerMeta != null) {
			// Named by pretty asset name plus "/" and the configuration name when requested; a
			// layer without metadata reports "none".
			id = ResourceMan.ResMan.PrettyAssetName(layerMgr.layerPath);
			if (includeConfigInfo) {
				id += "/" + layerMgr.layerMeta.layerPrefab.GetConfiguration(layerMgr.layerConfigIdx).name;
			}
		} else {
			id = "none";
		}
		// The key is the enum name, e.g. "LaneItem", and Dictionary.Add throws on a duplicate key,
		// so each layer can go into a given dictionary only once.
		metric.Add(layerMgrId.ToString(), id);
	}
}
