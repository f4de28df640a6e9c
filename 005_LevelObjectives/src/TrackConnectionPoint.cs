/*
 * Scene-side handle for one end connection of a track. It keeps the owning track, a Begin or End
 * direction and an index, and resolves them through the track instance's connection list to reach
 * the reference connection point, its lane count and its splines. Links to another point are kept
 * in both directions.
 */
using UnityEngine;
using ResourceMan;

public class TrackConnectionPoint : MonoBehaviour
{
    public TrackBase parentTrack;
    [HideInInspector][SerializeField]
    private int _connectionId;
    public int connectionId { get{return _connectionId;}}
    
    public TrackConnectionPoint other;
    public TrackConnectionDirection direction;
    public int laneCount {
        get { return GetRefConnectionPoint().laneCount; }
    }

    public TrackRefSpline GetAlignSplineSpline() { return (TrackRefSpline)GetRefConnectionPoint().alignmentSplineCP.Spline; }
    public TrackRefSpline GetLaneSpline(int index) { return (TrackRefSpline)GetRefConnectionPoint().laneCPs[index].Spline; }

    public TrackRefConnectionPoint GetRefConnectionPoint(){
        // The id indexes the connection list for this direction, so Setup must have run with an id
        // in range before any lookup, including laneCount and the spline getters.
        return parentTrack.instance.GetConnections(direction)[connectionId];
    }

	public void Setup(TrackBase track, TrackConnectionDirection direction, int connectionId){
		this.parentTrack = track;
        this.direction = direction;
        this.SetConnectionId(connectionId);
    }

    public void SetConnectionId(int connectionId){
        this._connectionId = connectionId;
        UpdateName();
    }

    public void UpdateName(){
        // Gives names such as "End Connection 2"; any direction other than Begin is named End.
        gameObject.name = (direction==TrackConnectionDirection.Begin ? "Begin":"End") +" Connection " + connectionId;
    }

    public void ConnectTo(TrackConnectionPoint other){
        this.other = other;
        // Sets both sides so each point sees the other; an earlier partner of either point is left
        // pointing at it.
        other.other = this;
    }

    public void UpdatePosition(){
        var refConnectionPoint = parentTrack.instance.GetConnections(direction)[connectionId];
        transform.position = refConnectionPoint.alignmentSplineCP.Position;
    }

    public void Disconnect(){
        if (HasConnection()){
            // The partner's back link is cleared first, while other is still set.
            other.other = null;
            other = null;
        }
    }

    public bool HasConnection(){
        return other != null;
    }
}
