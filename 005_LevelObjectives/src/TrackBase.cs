/*
 * Manages one piece of track: its logical connection points, its spline instance built from a
 * reference, its generated layers and its cached baked splines. SetReference sizes the input and
 * output connection lists to match the reference and stores it. BuildInstance then builds an
 * instance, and SetInstance finalises it by collecting its splines, capturing their local state,
 * computing bounds and re-linking it to neighbours that already have instances. Logical links
 * between connection points are always broken and made from the output side, and the instance
 * links follow them. The baked spline cache is shared by every spline query and is discarded
 * whenever the track's pose changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public partial class TrackBase : MonoBehaviour
{
	/// <summary>
	/// Bit set tested by MeetsTrackRequirements against required and excluded category masks.
	/// </summary>
	[EnumFlags(typeof(TrackCategory))] public TrackCategory categories;

	[HideInInspector] public TrackNode parentNode;

	/// <summary>
	/// Stored only through SetReference, which first matches the connection lists to this
	/// reference.
	/// </summary>
	[SerializeField, HideInInspector] private TrackRefBase _refTrack;
	/// <summary>
	/// Set only through SetInstance, which tears down the previous instance and its layers before
	/// replacing it.
	/// </summary>
	[HideInInspector, SerializeField] private TrackRefBase _instance;
	/// <summary>
	/// Cached in Awake and read by the baked spline cache to detect moves.
	/// </summary>
	[HideInInspector] public Transform Transform;

	[SerializeField, HideInInspector] private Transform _connectionsGroup;
	/// <summary>
	/// Serialized so that Start runs Initialize only once per object, even across reloads.
	/// </summary>
	[SerializeField, HideInInspector] protected bool initialized;

	/// <summary>
	/// The index in each list is the connection id; SetConnectionPointIds renumbers entries after
	/// every insert or remove.
	/// </summary>
	[HideInInspector] public List<TrackConnectionPoint> inputConnections = new List<TrackConnectionPoint>();
	[HideInInspector] public List<TrackConnectionPoint> outputConnections = new List<TrackConnectionPoint>();

	public List<LayerDesc> baseMeshLayers;
	public List<LayerDesc> decorationLayers;
	public List<LayerDesc> laneItemLayers;

	[HideInInspector, SerializeField] private Transform _baseMeshLayersGroup;
	[SerializeField, HideInInspector] private Transform _decorationLayersGroup;
	[HideInInspector, SerializeField] private Transform _laneItemLayersGroup;

	public DecorationLevel decorationlevel;

	/// <summary>
	/// Pose recorded when the baked cache was last cleared; any difference from the current pose
	/// invalidates every baked entry.
	/// </summary>
	private Vector3 previousPos;
	private Quaternion previousRot;
	/// <summary>
	/// Holds the same baked objects as bakedSplinesByName, so both are created together and cleared
	/// together.
	/// </summary>
	private Dictionary<CurvySpline, ICurvyBaked> bakedSplines;
	private Dictionary<string, ICurvyBaked> bakedSplinesByName;
	/// <summary>
	/// Filled by CaptureSplineLocalCache and written back to the splines by OnTrackMoveCompleted.
	/// </summary>
	protected Dictionary<CurvySpline, CurvySplineLocalCache> splineLocalCache;

	/// <summary>
	/// Filled by FinaliseInstancePass from the instance and reset to null when the instance is
	/// destroyed.
	/// </summary>
	[HideInInspector] public List<TrackRefSpline> laneSplines;
	[HideInInspector] public List<TrackRefSpline> alignmentSplines;

	public const float DefaultAutoConnectDistance = 5f;

	public TrackRefBase reference => this._refTrack;
	public TrackRefBase instance => this._instance;

	public Transform connectionsGroup
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed child as null, so the group is
			// recreated lazily after being destroyed.
			if (this._connectionsGroup == null)
			{
				this._connectionsGroup = this.transform.FindOrCreateChildTransform("_ConnectionPoints");
			}

			return this._connectionsGroup;
		}
	}

	public Transform baseMeshLayersGroup
	{
		get
		{
			if (this._baseMeshLayersGroup == null)
			{
				this._baseMeshLayersGroup = this.transform.FindOrCreateChildTransform("_BaseMeshLayers");
			}

			return this._baseMeshLayersGroup;
		}
	}

	/// <summary>
	/// Passes when the categories share at least one bit with a and share none with b; a None mask
	/// skips its test. With categories A|B, a=A and b=C, the first test finds A and the second
	/// finds no C, so the result is true.
	/// </summary>
	public bool MeetsTrackRequirements(TrackCategory a, TrackCategory b)
	{
		if (a != TrackCategory.None && ((this.categories & a) == TrackCategory.None))
			return false;

		if (b != TrackCategory.None && ((this.categories & b) != TrackCategory.None))
			return false;

		return true;
	}

	public void Awake()
	{
		// Cached so that later pose checks avoid repeated transform lookups.
		this.Transform = this.transform;
	}

	public bool HasBaseMeshLayers()
	{
		// Reads the backing field instead of the property so that checking never creates an empty
		// group.
		return this._baseMeshLayersGroup != null && this._baseMeshLayersGroup.childCount > 0;
	}

	public Transform decorationLayersGroup
	{
		get
		{
			if (this._decorationLayersGroup == null)
			{
				this._decorationLayersGroup = this.transform.FindOrCreateChildTransform("DecorationLayers");
			}

			return this._decorationLayersGroup;
		}
	}

	public bool HasDecorationLayers()
	{
		return this._decorationLayersGroup != null && this._decorationLayersGroup.childCount > 0;
	}

	public Transform laneItemLayersGroup
	{
		get
		{
			if (this._laneItemLayersGroup == null)
			{
				this._laneItemLayersGroup = this.transform.FindOrCreateChildTransform("LaneItemLayers");
			}

			return this._laneItemLayersGroup;
		}
	}

	public bool HasLaneItemLayers()
	{
		return this._laneItemLayersGroup != null && this._laneItemLayersGroup.childCount > 0;
	}

	public void BuildLayers(List<LayerDesc> layers, ResourceMan.Context resContext, DecorationLevel lvl, Transform parent)
	{
		// One provider is shared by every layer in this build pass.
		var svc = new TrackServiceProvider();

		for (int i = 0; i < layers.Count; ++i)
			layers[i].layer.TestBuildLayer(this, svc, resContext, lvl, parent);
	}

	public void BuildBaseMeshLayers(ResourceMan.Context resContext)
	{
		BuildLayers(this.baseMeshLayers, resContext, this.decorationlevel, this.baseMeshLayersGroup);
	}

	public void DestroyBaseMeshLayers()
	{
		// Removes the whole group with its children; the next property access creates a fresh
		// empty group.
		DestroyImmediate(this.baseMeshLayersGroup.gameObject);
	}

	public void BuildDecorationLayers(ResourceMan.Context resContext)
	{
		BuildLayers(this.decorationLayers, resContext, this.decorationlevel, this.decorationLayersGroup);
	}

	public void DestroyDecorationLayers()
	{
		DestroyImmediate(this.decorationLayersGroup.gameObject);
	}

	public void BuildLaneItemLayers(ResourceMan.Context resContext)
	{
		BuildLayers(this.laneItemLayers, resContext, this.decorationlevel, this.laneItemLayersGroup);
	}

	public void DestroyLaneItemLayers()
	{
		DestroyImmediate(this.laneItemLayersGroup.gameObject);
	}

	public virtual void CaptureSplineLocalCache()
	{
		// A new dictionary each call, so a second capture replaces the earlier snapshot rather
		// than adding to it.
		this.splineLocalCache = new Dictionary<CurvySpline, CurvySplineLocalCache>();
		List<TrackRefSpline> splines = new List<TrackRefSpline>();
		this.instance.FindAllConnectedSplines(ref splines, true);
		for (int i = 0; i < splines.Count; ++i)
		{
			CurvySplineLocalCache cache = new CurvySplineLocalCache();
			cache.Capture(splines[i]);
			this.splineLocalCache.Add(splines[i], cache);
			// Flag set on each captured spline so that it is not deinitialised when disabled while
			// the track moves.
			splines[i].skipDeinitialiseOnDisable = true;
		}
	}

	private void RestoreSplineLocalCache()
	{
		foreach (KeyValuePair<CurvySpline, CurvySplineLocalCache> kva in this.splineLocalCache)
		{
			CurvySplineLocalCache cache = kva.Value;
			CurvySpline spline = kva.Key;

			cache.Restore(spline);
		}
	}

	public void OnTrackMoveCompleted()
	{
		// Writes back each spline's local state captured in FinaliseInstancePass.
		this.RestoreSplineLocalCache();
	}

	void ClearBakedSplineCache()
	{
		// Does nothing before the first lookup creates the dictionaries; the pose is recorded only
		// when there are caches to clear.
		if (this.bakedSplines != null)
		{
			this.bakedSplines.Clear();
			this.bakedSplinesByName.Clear();
			// Recording the pose here makes the current placement the one later lookups compare
			// against.
			this.previousPos = this.Transform.position;
			this.previousRot = this.Transform.rotation;
		}
	}

	private ICurvyBaked CacheBakedSpline(CurvySpline spline)
	{
		ICurvyBaked baked = CurvyBakedFactory.Create(spline);
		this.bakedSplines.Add(spline, baked);
		this.bakedSplinesByName.Add(spline.name, baked);
		return baked;
	}

	public ICurvyBaked GetCachedSpline(CurvySpline spline)
	{
		// The first call creates both dictionaries and records the pose. A changed pose drops
		// every entry. Otherwise a hit is returned, and in every other case the spline is baked
		// and stored anew.
		if (this.bakedSplines == null)
		{
			this.bakedSplines = new Dictionary<CurvySpline, ICurvyBaked>();
			this.bakedSplinesByName = new Dictionary<string, ICurvyBaked>();
			this.ClearBakedSplineCache();
		}
		else if (this.previousPos != this.Transform.position || this.previousRot != this.Transform.rotation)
			this.ClearBakedSplineCache();
		else
		{
			ICurvyBaked result;
			if (this.bakedSplines.TryGetValue(spline, out result))
				return result;
		}

		return this.CacheBakedSpline(spline);
	}

	public ICurvyBaked GetCachedSpline(string splineName)
	{
		if (this.bakedSplines == null)
		{
			this.bakedSplines = new Dictionary<CurvySpline, ICurvyBaked>();
			this.bakedSplinesByName = new Dictionary<string, ICurvyBaked>();
		}
		else if (this.previousPos != this.Transform.position || this.previousRot != this.Transform.rotation)
		{
			this.bakedSplines.Clear();
			this.bakedSplinesByName.Clear();
		}
		else
		{
			ICurvyBaked result;
			if (this.bakedSplinesByName.TryGetValue(splineName, out result))
				return result;
		}

		// The pose is recorded before the search, so a missing name still leaves the freshly
		// cleared cache valid for this pose.
		this.previousPos = this.Transform.position;
		this.previousRot = this.Transform.rotation;
		CurvySpline spline = this.FindSpline(splineName);

		// Returns null for an unknown name, and nothing is cached for it.
		if (spline == null)
			return null;

		return this.CacheBakedSpline(spline);
	}

	/// <summary>
	/// Alignment splines are searched before lane splines, so on a shared name the alignment spline
	/// is returned.
	/// </summary>
	public virtual CurvySpline FindSpline(string name)
	{
		for(int i = 0; i < this.alignmentSplines.Count; ++i)
		{
			if (this.alignmentSplines[i].name == name)
				return this.alignmentSplines[i];
		}

		for (int i = 0; i < this.laneSplines.Count; ++i)
		{
			if (this.laneSplines[i].name == name)
				return this.laneSplines[i];
		}

		return null;
	}

	protected virtual void Start()
	{
		// Subclasses that override Initialize should call the base version so that the flag is
		// set.
		if (!this.initialized)
			Initialize();
	}

	public virtual void Initialize()
	{
		this.initialized = true;
	}

	public virtual void SetReference(TrackRefBase trackDesc)
	{
		// A null reference strips every connection point, disconnecting each one as it is removed.
		if (trackDesc == null)
		{
			while (this.GetConnections(TrackConnectionDirection.Input).Count > 0)
				this.RemoveConnectionPoint(TrackConnectionDirection.Input);
			while (this.GetConnections(TrackConnectionDirection.Output).Count > 0)
				this.RemoveConnectionPoint(TrackConnectionDirection.Output);
		}
		else
		{
			// Each direction is grown or shrunk at its end until its count equals the reference's
			// count for that direction.
			foreach (TrackConnectionDirection dir in new TrackConnectionDirection[] {TrackConnectionDirection.Input, TrackConnectionDirection.Output })
			{
				while (trackDesc.GetConnections(dir).Count > this.GetConnections(dir).Count)
				{
					this.AddConnectionPoint(dir);
				}

				while (trackDesc.GetConnections(dir).Count < this.GetConnections(dir).Count)
				{
					this.RemoveConnectionPoint(dir);
				}
			}
		}

		if (trackDesc != null)
		{
			// If the reference is not fully set up, the method returns after resizing, without
			// storing it or touching the instance.
			if (!trackDesc.AreAllConnectionsSetup())
				return;

			trackDesc.FinaliseForReference();
		}

		// The old instance was built from the previous reference, so it is destroyed before the
		// new one is stored.
		if (this.HasInstance())
		{
			this.DestroyInstance();
		}

		// Logical links are dropped because connection ids may no longer mean the same points on
		// the new reference.
		this.DisconnectAll();

		this._refTrack = trackDesc;
	}

	public void BuildInstance()
	{
		var t = Time.realtimeSinceStartup;

		if (this.HasInstance())
		{
			this.DestroyInstance();
		}

		if (this.HasReference())
		{
			// BuildPassInstance comes from elsewhere in this partial class; SetInstance finalises
			// whatever it returns.
			var i = this.BuildPassInstance();
			this.SetInstance(i);
		}
	}

	public List<TrackConnectionPoint> GetAllConnectionPoints()
	{
		// Inputs come first, then outputs, each kept in connection id order.
		var l = new List<TrackConnectionPoint>(this.inputConnections.Count + this.outputConnections.Count);
		l.AddRange(this.inputConnections);
		l.AddRange(this.outputConnections);
		return l;
	}

	private void UpdateConnectionPoints()
	{
		foreach (TrackConnectionDirection dir in new TrackConnectionDirection[] { TrackConnectionDirection.Input, TrackConnectionDirection.Output })
		{
			List<TrackConnectionPoint> cpoints = this.GetConnections(dir);
			for (int i = 0; i < cpoints.Count; ++i)
			{
				Vector3 pos;
				Quaternion rot;

				// Each connection point object is moved to the pose computed for its direction and
				// index.
				GetConnectionPosRot(dir, i, out pos, out rot);
				cpoints[i].transform.position = pos;
				cpoints[i].transform.rotation = rot;
			}
		}
	}

	public virtual void FinaliseInstancePass()
	{
		// Order matters here: spline lists must be filled before the local cache is captured and
		// before bounds are computed, because CalcLocalBounds reads laneSplines through the baked
		// cache.
		this.instance.name = "_TrackInstance";
		this.UpdateConnectionPoints();

		// find the splines start
		this.laneSplines = new List<TrackRefSpline>();
		this.alignmentSplines = new List<TrackRefSpline>();
		// Both lists are rebuilt from scratch so that no stale splines from an earlier instance
		// survive.
		this.instance.FindConnectedLaneSplines(ref this.laneSplines, true);
		this.instance.FindConnectedAlignmentSplines(ref this.alignmentSplines, true);
		this.instance.FinaliseForInstance(this);
		this.CaptureSplineLocalCache();

		// Bounds are kept in track-local space so that worldBounds can follow moves without
		// recomputing.
		this._localBounds = this.CalcLocalBounds();

		// hide the spline gizmos
		this.SetSplineGizmoVisility(CurvySpline.GizmoVisibility.Never);
	}

	public void SetSplineGizmoVisility(CurvySpline.GizmoVisibility vis)
	{
		// hide the spline gizmos
		for (int j = 0; j < this.laneSplines.Count; ++j)
		{
			this.laneSplines[j].ShowGizmos = vis;
		}

		for (int j = 0; j < this.alignmentSplines.Count; ++j)
		{
			this.alignmentSplines[j].ShowGizmos = vis;
		}
	}

	/// <summary>
	/// Teardown runs before the new instance is stored: baked caches point at the old splines, and
	/// the layer groups were built from them.
	/// </summary>
	protected virtual void SetInstance(TrackRefBase r)
	{
		if (HasInstance())
		{
			ClearBakedSplineCache();

			if (HasDecorationLayers())
				DestroyDecorationLayers();

			if (HasBaseMeshLayers())
				DestroyBaseMeshLayers();

			if (HasLaneItemLayers())
				DestroyLaneItemLayers();

			// The instance's own links are broken and its owner cleared before its game object is
			// destroyed.
			instance.DisconnectAll();
            instance.owner = null;
            DestroyImmediate(instance.gameObject);
			laneSplines = null;
			alignmentSplines = null;
			_instance = null;
			// A default Bounds value has zero size at the origin.
			_localBounds = new Bounds();
		}

		_instance = r;

		if (_instance != null)
		{
			// Finalising fills the spline lists, caches and bounds that the reconnect step relies
			// on.
			FinaliseInstancePass();
			instance.RefreshAllMySplines();
            // Copies the logical connections onto the new instance so that it matches any
            // neighbours that already have instances.
            ReconnectInstance();
        }
	}

	public bool HasInstance()
	{
		return this.instance != null;
	}

	public bool HasReference()
	{
		return this.reference != null;
	}

	public void ClearReference()
	{
		// The instance is destroyed before the reference is cleared, so SetReference(null) only
		// has connection points left to remove.
		if (this.HasInstance())
		{
			this.DestroyInstance();
		}
		if (this.HasReference())
		{
			this.SetReference(null);
		}
	}
	public virtual void DestroyInstance()
	{
		this.SetInstance(null);
	}

	protected virtual void ReconnectInstance()
	{
		// Instance links are rebuilt from the logical points. Inputs link from the partner's
		// output to this instance, and outputs link from this instance to the partner's input.
		// Partners without an instance are skipped.
		this.instance.DisconnectAll();

		int numConnections = 0;

		for (int i = 0; i < this.inputConnections.Count; ++i)
		{
			var connectionPoint = this.inputConnections[i];
			if (connectionPoint.HasConnection())
			{
				if (connectionPoint.other.parentTrack.HasInstance())
				{
					TrackRefBase outputTrack = connectionPoint.other.parentTrack.instance;
					outputTrack.ConnectOutputTo(connectionPoint.other.connectionId, this.instance, i, CurvyConnection.SyncMode.NoSync, CurvyConnection.HeadingMode.Sharp);
					numConnections++;
				}
			}
		}

		int numConnections2 = 0;

		for (int i = 0; i < this.outputConnections.Count; ++i)
		{
			var connectionPoint = this.outputConnections[i];
			if (connectionPoint.HasConnection())
			{
				if (connectionPoint.other.parentTrack.HasInstance())
				{
					var inputTrack = connectionPoint.other.parentTrack.instance;
					this.instance.ConnectOutputTo(i, inputTrack, connectionPoint.other.connectionId, CurvyConnection.SyncMode.NoSync, CurvyConnection.HeadingMode.Sharp);
					numConnections2++;
				}
			}
		}
	}

	public void FindConnectedTracks(ref List<TrackBase> handledTracks)
	{
		// The shared list stops repeat visits, so cycles in the graph end the recursion. On return
		// it holds every track reachable through any connected point, this one included.
		if (handledTracks.Contains(this))
			return;

		handledTracks.Add(this);

		foreach (TrackConnectionDirection dir in new TrackConnectionDirection[] {TrackConnectionDirection.Input, TrackConnectionDirection.Output })
		{
			List<TrackConnectionPoint> cp = GetConnections(dir);
			foreach (TrackConnectionPoint point in cp)
			{
				if (point.HasConnection())
				{
					point.other.parentTrack.FindConnectedTracks(ref handledTracks);
				}
			}
		}
	}

	/// <summary>
	/// Follows only the given direction at each step, so a chain of outputs (or of inputs) is
	/// collected from this track onward, this track included.
	/// </summary>
	public void FindConnectedTracks(TrackConnectionDirection dir, ref List<TrackBase> handledTracks)
	{
		if (handledTracks.Contains(this))
			return;

		handledTracks.Add(this);

		List<TrackConnectionPoint> cp = GetConnections(dir);
		for (int i = 0; i < cp.Count; ++i)
		{
			if (cp[i].HasConnection())
				cp[i].other.parentTrack.FindConnectedTracks(dir, ref handledTracks);
		}
	}

	/// <summary>
	/// One entry per connected point, so a track linked through two points appears twice.
	/// </summary>
	public List<TrackBase> GetAllAdjacentTrack()
	{
		List<TrackBase> node = new List<TrackBase>();

		foreach (TrackConnectionDirection dir in new TrackConnectionDirection[] {TrackConnectionDirection.Input, TrackConnectionDirection.Output })
		{
			List<TrackConnectionPoint> cp = GetConnections(dir);
			foreach (TrackConnectionPoint point in cp)
			{
				if (point.HasConnection())
				{
					node.Add(point.other.parentTrack);
				}
			}
		}

		return node;
	}

	public List<TrackConnectionPoint> GetConnections(TrackConnectionDirection dir)
	{
		return dir == TrackConnectionDirection.Input ? this.inputConnections : this.outputConnections;
	}

	public TrackConnectionPoint AddConnectionPoint(TrackConnectionDirection dir, int index = -1)
	{
		List<TrackConnectionPoint> cpoints = GetConnections(dir);
		// A new game object is created for each point and parented under the connections group.
		var n = new GameObject().AddComponent<TrackConnectionPoint>();

		// insert in the last possible connection position
		if (index == -1)
			index = cpoints.Count;

		// The default index of -1 appends. Inserting at 1 in a list of three moves the old ids 1
		// and 2 to 2 and 3, which SetConnectionPointIds then renumbers.
		n.Setup(this, dir, index);
		n.transform.parent = this.connectionsGroup;

		cpoints.Insert(index, n);

		SetConnectionPointIds(dir, index);
		return n;
	}

	public void RemoveConnectionPoint(TrackConnectionDirection dir, int index = -1)
	{
		List<TrackConnectionPoint> cpoints = GetConnections(dir);

		// On an empty list, Count - 1 is again -1, so the following check returns without doing
		// anything.
		if (index == -1)
			index = cpoints.Count - 1;

		if (index == -1)
			return;

		// Links are broken before the object is destroyed, so no partner keeps a reference to it.
		Disconnect(dir, index);
		DestroyImmediate(cpoints[index].gameObject);
		cpoints.RemoveAt(index);

		SetConnectionPointIds(dir, index);
	}

	private void SetConnectionPointIds(TrackConnectionDirection dir, int start)
	{
		List<TrackConnectionPoint> cp = this.GetConnections(dir);
		for (int i = start; i < cp.Count; ++i)
		{
			cp[i].SetConnectionId(i);
		}
	}

	public int GetNumActiveConnections(TrackConnectionDirection dir)
	{
		List<TrackConnectionPoint> cpoints = GetConnections(dir);
		int n = 0;
		if (cpoints != null)
		{
			for (int i = 0; i < cpoints.Count; ++i)
			{
				if (cpoints[i].HasConnection())
					n++;
			}
		}

		return n;
	}

	/** Disconnects all connections */
	public void DisconnectAll()
	{
		if (this.inputConnections != null)
		{
			for (int i = 0; i < this.inputConnections.Count; ++i)
			{
				if (this.inputConnections[i].HasConnection())
					this.DisconnectInput(i);
			}
		}

		if (this.outputConnections != null)
		{
			for (int i = 0; i < this.outputConnections.Count; ++i)
			{
				if (this.outputConnections[i].HasConnection())
					this.DisconnectOutput(i);
			}
		}
	}

	/// <summary>
	/// The instance link is broken before the logical link, while the point still knows its
	/// partner.
	/// </summary>
	public virtual void DisconnectOutput(int outId)
	{
		if (this.HasInstance())
			this.instance.DisconnectOutput(outId);

		this.outputConnections[outId].Disconnect();
	}
	public void DisconnectInput(int inId)
	{
		// An input is freed by asking the partner track to disconnect its output, because links
		// are broken from the output side.
		TrackConnectionPoint p = this.inputConnections[inId];
		if (p.HasConnection())
			p.other.parentTrack.DisconnectOutput(p.other.connectionId);
	}

	public void Disconnect(TrackConnectionDirection dir, int cpindex)
	{
		if (dir == TrackConnectionDirection.Input)
			this.DisconnectInput(cpindex);
		else
			this.DisconnectOutput(cpindex);
	}

	public virtual void ConnectInput(int inId, TrackBase other, int outId)
	{
		// Forwards to the output side, so both directions share one implementation.
		other.ConnectOutput(outId, this, inId);
	}

	public virtual void ConnectOutput(int outId, TrackBase other, int inId)
	{
		TrackConnectionPoint sourceCP = this.outputConnections[outId];
		TrackConnectionPoint destCP = other.inputConnections[inId];

		// Existing links on both ends are broken first, so each point has at most one partner
		// after the call.
		if (sourceCP.HasConnection())
			this.DisconnectOutput(outId);

		if (destCP.HasConnection())
			destCP.parentTrack.DisconnectInput(destCP.connectionId);

		sourceCP.ConnectTo(destCP);

		// The instance link is made only when both tracks have instances; otherwise
		// ReconnectInstance links them later, when an instance is set.
		if (other.HasInstance() && this.HasInstance())
		{
			this.instance.ConnectOutputTo(outId, other.instance, inId, CurvyConnection.SyncMode.NoSync, CurvyConnection.HeadingMode.Sharp);
		}
	}

	public void AutoConnectOutputs(float maxDistance, TrackBase[] otherTracks = null)
	{
		// Candidate distances come from instance connection points, so without an instance there
		// is nothing to measure.
		if (!HasInstance())
		{
			Debug.LogWarning("Auto-Connecting requires track instance.", this.gameObject);
			return;
		}

		// With no list given, every TrackBase in the loaded scenes is searched.
		if (otherTracks == null)
		{
			otherTracks = FindObjectsOfType<TrackBase>();
		}

		int numUnconnected = 0;
		foreach (TrackConnectionPoint cpoint in this.outputConnections)
		{
			if (!cpoint.HasConnection())
				numUnconnected++;
		}

		// Pairs are taken in list order; once a point is used, later pairs that need it are
		// skipped, so the pair listed first wins.
		List<ConnectionDistancePair> pairs = FindAllConnectionsWithinRange(otherTracks, DefaultAutoConnectDistance, true);
		foreach (ConnectionDistancePair pair in pairs)
		{
			if (pair.output.outputConnections[pair.outputId].HasConnection())
				continue;

			if (pair.input.inputConnections[pair.inputId].HasConnection())
				continue;

			pair.output.ConnectOutput(pair.outputId, pair.input, pair.inputId);
			numUnconnected--;
		}
	}

	/// <summary>   
	/// Returns if the track can connect its output connection id to the input other.
	/// A valid connection means the connection id's are valid and connection types are compatible (i.e track can link the other
	/// does not mean the connection will valid if the tracks are too far apart or not align correctly)
	/// </summary>
	/// <param name="outputConnectionId">Output connection id.</param>
	/// <param name="other">The track the be connected to.</param>
	/// <param name="inputConnectionId">The input connection on the other track.</param>
	/// <returns></returns>
	public bool CanConnectOutputTo(int outputConnectionId, TrackBase other, int inputConnectionId)
	{
		// if doing a runtime instance check to ensure track instance has been created before attempted to connect instance

		return this.HasReference() && this.HasInstance() && other.HasReference() && other.HasInstance() &&
			   this.reference.CanConnectOutputTo(outputConnectionId, other.reference, inputConnectionId);
	}

	public bool CanConnectInputTo(int inputConnectionId, TrackBase other, int outputConnectionId)
	{
		// Forwards to the other track's output check, with the two ids swapped into output order.
		return other.CanConnectOutputTo(outputConnectionId, this, inputConnectionId);
	}

	/// <summary>
	/// One candidate link from an output of output to an input of input, with the distance between
	/// their alignment spline points.
	/// </summary>
	public struct ConnectionDistancePair
	{
		public TrackBase output;
		public TrackBase input;

		public int outputId;
		public int inputId;

		public float distance;
	}

	/// <summary>   Finds all possible connections between this track and other tracks in the scene.</summary>
	/// <param name="otherTracks">      The other tracks (will exclude this track).</param>
	/// <param name="maxConnectRange">  The maximum connect range between tracks.</param>
	/// <param name="ignoreOccupied">   If true, will not return connections that already occupied.</param>
	/// <returns>   </returns>
	public List<ConnectionDistancePair> FindAllConnectionsWithinRange(TrackBase[] otherTracks, float maxConnectRange, bool ignoreOccupied)
	{
		var outList = new List<ConnectionDistancePair>();

		// for now only available if outputting output connections to input connections
		if (!this.HasReference() || !this.HasInstance())
			return outList;

		// this track
		foreach (TrackBase other in otherTracks)
		{
			// exclude this track
			if (other == this)
				continue;

			// does the "other" track has a copy
			if (!other.HasReference() || !other.HasInstance())
				continue;

			// does the other track reference support connecting to this referenced track
			if (!this.reference.CanConnectToType(other.reference))
				continue;

			// Instance output indices are used to index the logical outputConnections;
			// SetReference keeps the logical counts equal to the reference's counts.
			List<TrackRefConnectionPoint> otherConnects = other.instance.inputs;
			List<TrackRefConnectionPoint> thisConnects = this.instance.outputs;

			int i, j;

			// this track output connection [i]
			for (i = 0; i < thisConnects.Count; ++i)
			{
				// Occupied points are skipped on both ends when ignoreOccupied is set.
				if (ignoreOccupied && outputConnections[i].HasConnection())
					continue;

				for (j = 0; j < otherConnects.Count; ++j)
				{
					if (ignoreOccupied && other.inputConnections[j].HasConnection())
						continue;

					if (!this.CanConnectOutputTo(i, other, j))
						continue;

					// connection distance
					float dist = Vector3.Distance(
						thisConnects[i].alignmentSplineCP.transform.position,
						otherConnects[j].alignmentSplineCP.transform.position);

					// Strict comparison, so a pair exactly at maxConnectRange is not listed.
					if (dist < maxConnectRange)
					{
						ConnectionDistancePair pair = new ConnectionDistancePair();
						pair.output = this;
						pair.input = other;
						pair.outputId = i;
						pair.inputId = j;
						pair.distance = dist;

						outList.Add(pair);
					}
				}
			}
		}

		return outList;
	}

	public ClosestSplineResult FindClosestPointOnLanes(Vector3 worldPoint)
	{
		// Left without a result when there are no lane splines, which the caller can test with
		// HasResult.
		ClosestSplineResult result = new ClosestSplineResult();

		for (int i = 0; i < this.laneSplines.Count; ++i)
		{
			TrackRefSpline spline = this.laneSplines[i];
			var cache = GetCachedSpline(spline);
			float tf = cache.GetNearestPointTFCatmulRom(worldPoint);

			// Squared distance is enough for comparing candidates and avoids a square root.
			float distanceSq = (worldPoint - spline.InterpolateFast(tf)).sqrMagnitude;

			// The first lane always sets the result; later lanes replace it only when strictly
			// closer, so on a tie the earlier lane wins.
			if (!result.HasResult() || distanceSq < result.distanceSqToSpline)
			{
				result.spline = spline;

				result.distanceSqToSpline = distanceSq;
				result.tf = tf;
			}
		}

		return result;
	}

	public ClosestSplineResult FindClosestPointOnAlignment(Vector3 worldPoint)
	{
		ClosestSplineResult result = new ClosestSplineResult();

		for (int i = 0; i < this.alignmentSplines.Count; ++i)
		{
			TrackRefSpline spline = this.alignmentSplines[i];
			var cache = GetCachedSpline(spline);
			float tf = cache.GetNearestPointTFCatmulRom(worldPoint);

			float distanceSq = (worldPoint - spline.InterpolateFast(tf)).sqrMagnitude;

			if (!result.HasResult() || distanceSq < result.distanceSqToSpline)
			{
				result.spline = spline;

				result.distanceSqToSpline = distanceSq;
				result.tf = tf;
			}
		}

		return result;
	}

	public virtual void AlignToInput(int inputIndex)
	{
		TrackConnectionPoint cp = this.GetConnections(TrackConnectionDirection.Input)[inputIndex];

		if (cp.other != null)
		{
			TrackConnectionPoint ocp = cp.other;

			// Maps this input point's frame onto the partner's frame; applying it to the track
			// moves the track so that the two points coincide.
			Matrix4x4 mat = ocp.transform.localToWorldMatrix * cp.transform.worldToLocalMatrix;

			Transform t = this.transform;

			// Connection points are children of this track, so they move with it and end up on the
			// partner point.
			t.position = mat.MultiplyPoint(t.transform.position);
			t.rotation = mat.GetRotation() * t.transform.rotation;
		}
	}

	public Matrix4x4 GetReferenceToInstanceMatrix()
	{
		// Converts world positions measured on the reference into the matching positions under
		// this track's transform.
		return transform.localToWorldMatrix * reference.transform.worldToLocalMatrix;
	}

	public virtual void SetSplineAutoRefresh(bool b)
	{
		for (int i = 0; i < this.alignmentSplines.Count; ++i)
		{
			this.alignmentSplines[i].AutoRefresh = b;
		}
		for (int i = 0; i < this.laneSplines.Count; ++i)
		{
			this.laneSplines[i].AutoRefresh = b;
		}
	}

	public void OnDrawGizmos()
	{
		DrawGizmos(false);
	}
	public void OnDrawGizmosSelected()
	{
		DrawGizmos(true);
	}

	protected virtual void DrawGizmos(bool selected)
	{
		// Returns early when gizmos are hidden globally; subclasses draw after this check.
		if (TrackSystemHelper.hideTrackGizmos)
			return;
	}

	[Serializable]
	public class LayerDesc
	{
		public TrackLayer layer;
		public int seed;
		/// <summary>
		/// Together with dynamicEndTf this gives a normalised range from 0 to 1 along the track.
		/// </summary>
		[Range(0f, 1f)]
		public float dynamicStartTf = 0f;
		[Range(0f, 1f)]
		public float dynamicEndTf = 1f;
	}

	/// <summary>
	/// Stored in track-local space by FinaliseInstancePass and reset by SetInstance on teardown.
	/// </summary>
	[SerializeField, HideInInspector]
	private Bounds _localBounds;

	public Bounds localBounds
	{
		get
		{
			return _localBounds;
		}
	}

	public Bounds worldBounds
	{
		get
		{
			// Computed on every read from the current transform, so it follows moves without the
			// bounds being recomputed.
			return _localBounds.Tranform(this.transform.localToWorldMatrix);
		}
	}

	private Bounds CalcLocalBounds()
	{
		// With no lane splines the result is the default Bounds, of zero size at the local origin.
		var b = new Bounds();
		if (laneSplines.Count > 0)
		{
			for (int i = 0; i < laneSplines.Count; i++)
			{
				var bakedSpline = GetCachedSpline(laneSplines[i]);

				var bb = bakedSpline.GetBounds(transform.worldToLocalMatrix);
				// The first lane's bounds seed the result, so the local origin is not pulled in as
				// it would be when encapsulating into the default Bounds.
				if (i == 0)
					b = bb;
				else
					b.Encapsulate(bb);
			}
		}

		return b;
	}
}
