/*
 * Empty Unity property attribute that carries no data; it only marks the fields it is applied to.
 */
using UnityEngine;

public class TrackLayerConfigAttribute : PropertyAttribute
{
	public TrackLayerConfigAttribute()
	{

	}
}
