/*
 * Represents one pooled piece of track as a node in a tree. Each node owns a TrackBase instance,
 * one child slot per output connection, and four layer managers that place objects along it.
 * Initialise must run first; AddTrackLayers then assigns layer content. Travel values are relative
 * to each node's start: FindRoot adds the parents' lengths to reach the root, and each recursive
 * step subtracts the node's own length before visiting its children. The search helpers walk
 * childNodes using IEvaluator predicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackNode : MonoBehaviour
{
	/// <summary>
	/// Bit i matches LayerMgrId i, e.g. LaneItem is 1 &lt;&lt; 2 = 4; All sets the low fifteen
	/// bits, which cover every defined layer.
	/// </summary>
	[System.Flags]
	public enum LayerMgrFlags
	{
		BaseMesh = 1 << (int)LayerMgrId.BaseMesh,
		Decoration = 1 << (int)LayerMgrId.Decoration,
		LaneItem = 1 << (int)LayerMgrId.LaneItem,
		BoostLayer = 1 << (int)LayerMgrId.BoostLayer,

		All = 0x7FFF
	}

	public enum LayerMgrId
	{
		BaseMesh,
		Decoration,
		LaneItem,
		BoostLayer
	}

	/// <summary>
	/// Sizes layerMgrs, so it must stay one past the last LayerMgrId for every id to index a
	/// manager.
	/// </summary>
	public const int kLayerIdMax = (int)LayerMgrId.BoostLayer + 1;

	public TrackServiceProvider serviceProvider;
	public TrackNodePool parentPool;
	public TrackNode parentNode;

	public TrackNode[] childNodes;
	public TrackBase trackInstance;

	public object userData;
	public float speed;

	/// <summary>
	/// Indexed by (int)LayerMgrId; the entries stay null until Initialise fills them.
	/// </summary>
	private TrackNodeLayerMgr[] layerMgrs = new TrackNodeLayerMgr[kLayerIdMax];

	[HideInInspector][SerializeField]
	private Quaternion[][] connectionDeltaRotations;
	[HideInInspector][SerializeField]
	private Vector3[][] connectionDeltaPositions;
	/// <summary>
	/// Length per [input][output] pair, filled by BakeConnectionDeltas; unlike the two arrays above
	/// it is not serialised.
	/// </summary>
	private float[][] connectionDistances;

	/// <summary>
	/// These evaluators are static and shared by all nodes, so FindNodeWithTrack overwrites the
	/// same object's target on each call.
	/// </summary>
	private static MatchesTrackInstance matchesTrackInstance = new MatchesTrackInstance();
	private static IsTip isTip = new IsTip();

	[SerializeField]
	private ResourceMan.Context _themeContext;
	public ResourceMan.Context themeContext { get { return _themeContext; } }
	private void themeContextSet(ResourceMan.Context value)
	{
		_themeContext = value;
	}

	public bool isDynamicTrack;

	public string trackPrefabPath { get { return parentPool.trackPrefabInfo.trackPrefabPath; } }

	public void Initialise(TrackServiceProvider serviceProvider, TrackNodePool parentPool, TrackBase trackInstance)
	{
		this.serviceProvider = serviceProvider;
		this.parentPool = parentPool;

		this.trackInstance = trackInstance;
		// One child slot per output connection; a slot stays null until ConnectChild fills it.
		childNodes = new TrackNode[trackInstance.outputConnections.Count];

		isDynamicTrack = trackInstance is DynamicTrack;

		trackInstance.transform.parent = transform;
		trackInstance.transform.localPosition = Vector3.zero;
		trackInstance.transform.localScale = Vector3.one;
		trackInstance.transform.localRotation = Quaternion.identity;

		trackInstance.parentNode = this;

		// An instance that already exists is destroyed first, so BuildInstance starts from
		// nothing.
		if (trackInstance.HasInstance())
		{
			trackInstance.DestroyInstance();
		}

		trackInstance.BuildInstance();
		trackInstance.SetSplineAutoRefresh(false);

		// Must follow BuildInstance, because the connection positions are read from the built
		// instance.
		BakeConnectionDeltas();

		// Each manager becomes a child of this node at its origin and is named after its id, e.g.
		// "Lyr_LaneItem".
		for (int i = 0; i < layerMgrs.Length; ++i)
		{
			layerMgrs[i] = serviceProvider.CreateTrackNodeLayerMgr();
			layerMgrs[i].name = "Lyr_" + (LayerMgrId)i;
			layerMgrs[i].transform.parent = transform;
			layerMgrs[i].transform.localPosition = Vector3.zero;
			layerMgrs[i].transform.localRotation = Quaternion.identity;

			layerMgrs[i].parentNode = this;

			layerMgrs[i].Initialise(serviceProvider);
		}
	}

	public void AddTrackLayers(float speed, ResourceMan.Context themeContext, object userData,
		TrackLayerMeta itemLayer, TrackLayerMeta meshLayer,
		TrackLayerMeta boostLayer = null, TrackLayerMeta decoLayer = null,
		int itemConfigIdx = -1, int meshConfigIdx = -1, int decoConfigIdx = -1, int boostConfigIdx = -1)
	{
		this.speed = speed;
		themeContextSet(themeContext);
		this.userData = userData;

		// A null layer leaves that manager as it was; a config index of -1 is passed on to
		// SetLayer unchanged.
		if(itemLayer != null)
		{
			layerMgrs[(int)LayerMgrId.LaneItem].SetLayer(itemLayer, themeContext, itemConfigIdx);
		}

		if(meshLayer != null)
		{
			layerMgrs[(int)LayerMgrId.BaseMesh].SetLayer(meshLayer, themeContext, meshConfigIdx);
		}

		if(decoLayer != null)
		{
			layerMgrs[(int)LayerMgrId.Decoration].SetLayer(decoLayer, themeContext, decoConfigIdx);
		}

		if(boostLayer != null)
		{
			layerMgrs[(int)LayerMgrId.BoostLayer].SetLayer(boostLayer, themeContext, boostConfigIdx);
		}

		// Only the lane-item layer is made visible here; the other layers keep their current
		// active state.
		SetLayerVisible(LayerMgrId.LaneItem, true);
	}

	public void SetLayerVisible(LayerMgrId layerId, bool p_isVisible)
	{
		layerMgrs[(int)layerId].gameObject.SetActive(p_isVisible);
	}

	public TrackNodeLayerMgr GetLayerMgr(LayerMgrId layerId)
	{
		return layerMgrs[(int)layerId];
	}

	public void OnTrackTakenFromPool()
	{

	}

	public void OnTrackReturnToToPool()
	{
		for (int p_i = 0; p_i < layerMgrs.Length; ++p_i)
		{
			// The null check covers nodes returned to the pool before Initialise created the
			// managers.
			if(layerMgrs[p_i] != null)
			{
				layerMgrs[p_i].ClearLayer();
			}
		}

		themeContextSet(null);
		userData = null;
	}

	public void ReturnAllViewObjects(LayerMgrFlags layerMgrMask)
	{
		for (int p_i = 0; p_i < layerMgrs.Length; ++p_i)
		{
			// Layer i is handled only when bit i is set in the mask and the manager has a layer,
			// e.g. mask 5 selects BaseMesh and LaneItem.
			int mask = 1 << p_i;
			if ((mask & (int)layerMgrMask) != mask || layerMgrs[p_i].layerMeta == null)
			{
				continue;
			}
			layerMgrs[p_i].ReturnAllViewObjects();
		}
	}

	public void UpdateViewAssetsInRange(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, float p_halfDisableWidth, float p_disableAhead, TrackLayer.RangeType p_rangeType, LayerMgrFlags layerMgrMask)
	{
		// Outside the window every masked view is returned rather than updated. Example: with
		// length 50 and rangeAhead 30, travel 90 gives 90 - 50 = 40 > 30, so the node is out;
		// travel -20 with rangeBehind 10 is out as well.
		if (p_travelAtStartPoint < -(p_rangeBehind) || p_travelAtStartPoint - GetApproxLength() > p_rangeAhead)
		{
			ReturnAllViewObjects(layerMgrMask);
			return;
		}

		for (int p_i = 0; p_i < layerMgrs.Length; ++p_i)
		{
			int mask = 1 << p_i;
			if ((mask & (int)layerMgrMask) != mask)
			{
				continue;
			}
			if (layerMgrs[p_i].layerMeta != null)
			{
				layerMgrs[p_i].UpdateViewAssetsInRange(p_travelAtStartPoint, p_rangeBehind, p_rangeAhead, p_halfDisableWidth, p_disableAhead, p_rangeType);
			}
		}
	}

	private void UpdateNodeTreePartial(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, float p_halfDisableWidth, float p_disableAhead, TrackLayer.RangeType p_rangeType, LayerMgrFlags layerMgrMask)
	{
		UpdateViewAssetsInRange(p_travelAtStartPoint, p_rangeBehind, p_rangeAhead, p_halfDisableWidth, p_disableAhead, p_rangeType, layerMgrMask);

		// Children start where this node ends, so their travel is this node's travel minus its
		// approximate length.
		float travelAtChildNode = p_travelAtStartPoint - GetApproxLength();

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i])
			{
				childNodes[p_i].UpdateNodeTreePartial(travelAtChildNode, p_rangeBehind, p_rangeAhead, p_halfDisableWidth, p_disableAhead, p_rangeType, layerMgrMask);
			}
		}
	}

	public void UpdateNodeTree(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, float p_halfDisableWidth, float p_disableAhead, TrackLayer.RangeType p_rangeType = TrackLayer.RangeType.Partial, LayerMgrFlags layerMgrMask = LayerMgrFlags.All)
	{
		float travelAtRootNodeStart;
		// Starts at the root so nodes before this one are visited too; the travel value is shifted
		// by the lengths of all ancestors.
		TrackNode rootNode = FindRoot(p_travelAtStartPoint, out travelAtRootNodeStart);

		// The disable widths are clamped to their matching ranges, e.g. halfDisableWidth 15 with
		// rangeBehind 10 becomes 10.
		rootNode.UpdateNodeTreePartial(travelAtRootNodeStart, p_rangeBehind, p_rangeAhead, Mathf.Min(p_halfDisableWidth, p_rangeBehind), Mathf.Min(p_disableAhead, p_rangeAhead), p_rangeType, layerMgrMask);
	}

	private void OperateOnViewsInRangePartial(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, TrackLayer.RangeType p_rangeType, LayerMgrFlags layerMgrMask, TrackNodeLayerMgr.IViewOperation operation)
	{
		for (int p_i = 0; p_i < kLayerIdMax; ++p_i)
		{
			LayerMgrFlags mask = (LayerMgrFlags)(1 << p_i);
			if ((layerMgrMask & mask) != mask || layerMgrs[p_i].layerMeta == null)
			{
				continue;
			}

			layerMgrs[p_i].OperateOnViewsInRange(p_travelAtStartPoint, p_rangeBehind, p_rangeAhead, p_rangeType, operation);
		}
	}

	private void OperateOnViewsInRangePartialTree(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, TrackLayer.RangeType p_rangeType, LayerMgrFlags layerMgrMask, TrackNodeLayerMgr.IViewOperation operation)
	{
		OperateOnViewsInRangePartial(p_travelAtStartPoint, p_rangeBehind, p_rangeAhead, p_rangeType, layerMgrMask, operation);

		float travelAtChildNode = p_travelAtStartPoint - GetApproxLength();

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i])
			{
				childNodes[p_i].OperateOnViewsInRangePartialTree(travelAtChildNode, p_rangeBehind, p_rangeAhead, p_rangeType, layerMgrMask, operation);
			}
		}
	}

	public void OperateOnViewsInRangeFromTreeRoot(float p_travelAtStartPoint, float p_rangeBehind, float p_rangeAhead, TrackLayer.RangeType p_rangeType, LayerMgrFlags layerMgrMask, TrackNodeLayerMgr.IViewOperation operation)
	{
		float travelAtRootNodeStart;
		TrackNode rootNode = FindRoot(p_travelAtStartPoint, out travelAtRootNodeStart);

		rootNode.OperateOnViewsInRangePartialTree(travelAtRootNodeStart, p_rangeBehind, p_rangeAhead, p_rangeType, layerMgrMask, operation);
	}

	public float GetApproximateTravelInTrack(Vector3 targetPos)
	{
		if (isDynamicTrack)
		{
			DynamicTrack dynTrackInstance = (DynamicTrack)trackInstance;
			ICurvyBaked baked = dynTrackInstance.GetCachedSpline((CurvySpline)dynTrackInstance.alignmentSplines[0]);
			float tf;
			// For spline tracks the result is the spline tf of the nearest point rather than a
			// fraction of the bounds.
			baked.GetNearestPointOnApproximation(targetPos, out tf);
			return tf;
		}
		else
		{
			Vector3 localTarget = trackInstance.transform.InverseTransformPoint(targetPos);

			// Normalises local z across the bounds: min z -10, size 40 and local z 10 give (10 +
			// 10) / 40 = 0.5; points beyond either end clamp to 0 or 1.
			return Mathf.Clamp01((localTarget.z - trackInstance.localBounds.min.z) / trackInstance.localBounds.size.z);
		}
	}

	public float GetApproximateLengthFromTravelInTrack(float tf)
	{
		if (isDynamicTrack)
		{
			DynamicTrack dynTrackInstance = (DynamicTrack)trackInstance;
			ICurvyBaked baked = dynTrackInstance.GetCachedSpline((CurvySpline)dynTrackInstance.alignmentSplines[0]);
			return baked.TFToDistance(tf);
		}
		else
		{
			// The inverse of the static case above: tf 0.5 on a track 40 long gives 20.
			return Mathf.Clamp01(tf) * GetApproxLength();
		}
	}

	public TrackNode GetAnyChildNode()
	{
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if(childNodes[p_i] != null)
			{
				return childNodes[p_i];
			}
		}
		return null;
	}

	public float GetApproxLength()
	{
		if(isDynamicTrack)
		{
			DynamicTrack dynTrackInstance = (DynamicTrack)trackInstance;
			return dynTrackInstance.dynamicPath.Length;
		}
		else
		{
			return trackInstance.localBounds.size.z;
		}
	}

	public void BakeConnectionDeltas()
	{
		int inputCount = trackInstance.inputConnections.Count;
		int outputCount = trackInstance.outputConnections.Count;

		// Indexed [inputId][outputId]; for each pair they hold the output rotation relative to the
		// input and the position offset between the two.
		connectionDeltaRotations = new Quaternion[inputCount][];
		connectionDeltaPositions = new Vector3[inputCount][];
		connectionDistances = new float[inputCount][];

		bool isStaticConnection = trackInstance is StaticTrack;

		for (int inputId = 0; inputId < inputCount; ++inputId)
		{
			connectionDeltaRotations[inputId] = new Quaternion[outputCount];
			connectionDeltaPositions[inputId] = new Vector3[outputCount];
			connectionDistances[inputId] = new float[outputCount];

			for (int outputId = 0; outputId < outputCount; ++outputId)
			{
				Vector3 inputPos;
				Quaternion inputRot;
				trackInstance.GetConnectionPosRot(TrackConnectionDirection.Input, inputId, out inputPos, out inputRot);

				Vector3 outputPos;
				Quaternion outputRot;
				trackInstance.GetConnectionPosRot(TrackConnectionDirection.Output, outputId, out outputPos, out outputRot);

				connectionDeltaRotations[inputId][outputId] = Quaternion.Inverse(inputRot) * outputRot;
				connectionDeltaPositions[inputId][outputId] = outputPos - inputPos;

				if(isStaticConnection)
				{
					// Static tracks use the straight-line distance between the connection points
					// as the connection length.
					connectionDistances[inputId][outputId] = connectionDeltaPositions[inputId][outputId].magnitude;
				}
			}
		}

		if(!isStaticConnection)
		{
			// Otherwise the track is cast to DynamicTrack, and only the first pair gets a length,
			// the whole path length; the other pairs keep zero.
			connectionDistances[0][0] = ((DynamicTrack)trackInstance).dynamicPath.Length;
		}
	}

	public float GetConnectionLength(int inputId, int outputId)
	{
		return connectionDistances[inputId][outputId];
	}

	public int GetOutputIdOfChild(TrackNode childNode)
	{
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if(childNodes[p_i] == childNode)
			{
				return p_i;
			}
		}

		return -1;
	}

	public void ConnectChild(TrackNode nodeToAdd, int outputId, int inputId, Vector3 newNodeOffsetInConnectEnd)
	{
		// Links both ways first; the child is then moved so that its input connection lands on
		// this node's output connection.
		childNodes[outputId] = nodeToAdd;
		nodeToAdd.parentNode = this;

		Transform transToMove = nodeToAdd.transform;

		Vector3 outputPos;
		Quaternion outputRot;
		trackInstance.GetConnectionPosRot(TrackConnectionDirection.Output, outputId, out outputPos, out outputRot);
		Matrix4x4 matOut = Matrix4x4.TRS(outputPos, outputRot, Vector3.one);

		Vector3 inputPos;
		Quaternion inputRot;
		nodeToAdd.trackInstance.GetConnectionPosRot(TrackConnectionDirection.Input, inputId, out inputPos, out inputRot);
		Matrix4x4 matIn = Matrix4x4.TRS(inputPos, inputRot, Vector3.one);

		// matOut * inverse(matIn) maps the child's input frame onto this node's output frame.
		// Applying it to the child's position (plus the offset) and pre-multiplying its rotation
		// moves the whole child into place.
		Matrix4x4 mat = matOut * matIn.inverse;

		transToMove.position = mat.MultiplyPoint(transToMove.position + newNodeOffsetInConnectEnd);
		transToMove.rotation = Matrix44_GetRotation.GetRotation(mat) * transToMove.rotation;

		// The track instances are joined only after the child's transform is final; then the child
		// is told its move is complete.
		trackInstance.ConnectOutput(outputId, nodeToAdd.trackInstance, inputId);

		nodeToAdd.FinaliseNodeMovement();
	}

	public void FinaliseNodeMovement()
	{
		trackInstance.OnTrackMoveCompleted();
	}

	public void Disconnect()
	{
		// Detaches this node from its parent's slot, then clears every child's parent link, so no
		// links remain in either direction.
		if (parentNode)
		{
			parentNode.DisconnectChild(this);
		}

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if(childNodes[p_i] != null)
			{
				childNodes[p_i].parentNode = null;
				childNodes[p_i] = null;
			}
		}

		trackInstance.DisconnectAll();
	}

	protected void DisconnectChild(TrackNode nodeToRemove)
	{
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if(childNodes[p_i] == nodeToRemove)
			{
				childNodes[p_i].parentNode = null;
				childNodes[p_i] = null;
				break;
			}
		}
	}

	public interface IEvaluator<T>
	{
		bool Evaluate(T thing);
	}

	public TrackNode FindRoot()
	{
		TrackNode node = this;
		while (true)
		{
			if (node.parentNode == null)
			{
				return node;
			}

			node = node.parentNode;
		}
	}

	public TrackNode FindRoot(float travelAtStartPoint, out float travelAtRootNodeStart)
	{
		travelAtRootNodeStart = travelAtStartPoint;

		TrackNode node = this;
		while (node.parentNode != null)
		{
			// Adds up the lengths of all ancestors: with parents of length 30 and 20 above this
			// node, travel 5 becomes 55 at the root start.
			travelAtRootNodeStart += node.parentNode.GetApproxLength();
			node = node.parentNode;
		}

		return node;
	}

	public TrackNode FindNode(IEvaluator<TrackNode> condition)
	{
		TrackNode node = FindRoot();
		return node.FindNodeInDescendants(condition);
	}

	public TrackNode FindNodeInDescendants(IEvaluator<TrackNode> condition)
	{
		// Tests all direct children before descending into any of them, then recurses child by
		// child; the starting node is never tested, so FindNode never returns the root.
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] == null)
			{
				continue;
			}

			if (condition.Evaluate(childNodes[p_i]))
			{
				return childNodes[p_i];
			}
		}

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] == null)
			{
				continue;
			}

			TrackNode foundNode = childNodes[p_i].FindNodeInDescendants(condition);
			if (foundNode != null)
			{
				return foundNode;
			}
		}

		return null;
	}

	public List<TrackNode> FindAllPrevious(ref List<TrackNode> nodes)
	{
		TrackNode root = FindRoot();
		// Leaves the list unchanged when this node is the root. Otherwise it adds the root and
		// every descendant reached without passing through this node, which leaves out this node
		// and its subtree.
		if (root != this)
		{
			nodes.Add(root);
			root.FindAllDescendants(ref nodes, this);
		}
		return nodes;
	}

	public void FindAllDescendants(ref List<TrackNode> nodes, TrackNode stopNode = null)
	{
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] != null && childNodes[p_i] != stopNode)
			{
				nodes.Add(childNodes[p_i]);
				childNodes[p_i].FindAllDescendants(ref nodes, stopNode);
			}
		}
	}

	public void FindNodesInDescendants(ref List<TrackNode> nodes, IEvaluator<TrackNode> condition)
	{
		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] == null)
			{
				continue;
			}

			if (condition.Evaluate(childNodes[p_i]))
			{
				nodes.Add(childNodes[p_i]);
			}
		}

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] == null)
			{
				continue;
			}

			childNodes[p_i].FindNodesInDescendants(ref nodes, condition);
		}
	}

	public int FindMaxDepth(int curDep)
	{
		// Depth counts nodes. Called with 0 on a root whose only child has no children, the root
		// gets 1 and the child, called with 1, returns 2, so the result is 2.
		curDep = curDep + 1;
		int nodeDep = curDep;

		for (int p_i = 0; p_i < childNodes.Length; ++p_i)
		{
			if (childNodes[p_i] == null)
			{
				continue;
			}

			curDep = Mathf.Max(curDep, childNodes[p_i].FindMaxDepth(nodeDep));
		}

		return curDep;
	}

	private sealed class MatchesTrackInstance : IEvaluator<TrackNode>
	{
		public TrackBase trackInstance;

		public bool Evaluate(TrackNode node)
		{
			return trackInstance == node.trackInstance;
		}
	}

	public TrackNode FindNodeWithTrack(TrackBase trackInstance)
	{
		matchesTrackInstance.trackInstance = trackInstance;
		return FindNode(matchesTrackInstance);
	}

	private sealed class IsTip : IEvaluator<TrackNode>
	{
		public bool Evaluate(TrackNode node)
		{
			// A node is a tip when any output slot is empty; a node with no outputs is never a
			// tip.
			for (int p_i = 0; p_i < node.childNodes.Length; ++p_i)
			{
				if (node.childNodes[p_i] == null)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void FindTips(ref List<TrackNode> nodes)
	{
		// FindNodesInDescendants skips the starting node, so this node is tested here separately.
		if (isTip.Evaluate(this))
		{
			nodes.Add(this);
		}
		FindNodesInDescendants(ref nodes, isTip);
	}
}
