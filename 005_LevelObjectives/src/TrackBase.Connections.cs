using UnityEngine;

public partial class TrackBase
{
	/// <summary>
	/// The world pose of a connection: the alignment spline control point of the instance's
	/// connection point with that index and direction.
	/// </summary>
	public virtual void GetConnectionPosRot(TrackConnectionDirection direction, int index, out Vector3 position, out Quaternion rotation)
	{
		Transform cpTransform = this.instance.GetConnections(direction)[index].alignmentSplineCP.transform;
		position = cpTransform.position;
		rotation = cpTransform.rotation;
	}

	/// <summary>
	/// Makes the instance this track plays with: a copy of the reference at this track's origin,
	/// under the reference's name.
	/// </summary>
	protected virtual TrackRefBase BuildPassInstance()
	{
		TrackRefBase instance = Instantiate(this.reference);
		instance.transform.parent = this.transform;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;
		instance.name = this.reference.name;
		return instance;
	}
}
