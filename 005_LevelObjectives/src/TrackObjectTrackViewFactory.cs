/*
 * Maps each track-object data type to the MonoBehaviour view type that shows it, and adds that
 * view to a GameObject. All pairs are registered once, in the constructor of the shared Instance.
 * Lookup matches the exact runtime type only, so a subclass of a registered data type finds no
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackObjectTrackViewFactory
{
	private Dictionary<Type, Type> m_ViewTypes;
	public TrackObjectTrackViewFactory ()
	{
		m_ViewTypes = new Dictionary<Type, Type> ();
		Register (typeof (PickupPathData), typeof (PickupPathTrackView));
        Register (typeof (TrackObjectData), typeof (TrackObjectTrackView));
		Register (typeof (RespawnTriggerData), typeof (RespawnTriggerTrackView));
		Register (typeof (MetricTriggerData), typeof (MetricTriggerTrackView));
		Register (typeof (TriggerObjectData), typeof (TriggerObjectTrackView));
		Register (typeof (StartObjectData), typeof (StartObjectTrackView));
		Register (typeof (CameraTrackObjectData), typeof (CameraTrackObjectTrackView));
	}
	public static TrackObjectTrackViewFactory Instance = new TrackObjectTrackViewFactory ();
    /// <summary>
    /// Dictionary.Add throws if a data type is registered twice.
    /// </summary>
    private void Register(Type dataType, Type viewType) => m_ViewTypes.Add(dataType, viewType);
    public Type ViewTypeForData(ITrackObjectData objectData)
    {
        if (m_ViewTypes.TryGetValue(objectData.GetType(), out Type viewType))
        {
            return viewType;
        }
        // An unregistered data type yields null.
        return null;
    }
    public ITrackObjectTrackView AddViewForData(GameObject target, ITrackObjectData objectData)
    {
        var viewType = ViewTypeForData(objectData);
        // The cast throws if a registered view type does not implement ITrackObjectTrackView.
        ITrackObjectTrackView view = (ITrackObjectTrackView)target.gameObject.AddComponent(viewType);
        return view;
    }
}
