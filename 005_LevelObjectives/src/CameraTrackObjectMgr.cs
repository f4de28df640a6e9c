using System.Collections.Generic;

/// <summary>
/// Keeps the camera track objects now on the track, so they can be found by identifier.
/// </summary>
public class CameraTrackObjectMgr : SingletonMonoBehaviour<CameraTrackObjectMgr>
{
    List<CameraTrackObjectTrackView> m_Cameras = new List<CameraTrackObjectTrackView>();

    public void RegisterCamera(CameraTrackObjectTrackView camera)
    {
        if (!m_Cameras.Contains(camera))
        {
            m_Cameras.Add(camera);
        }
    }

    public void DeregisterCamera(CameraTrackObjectTrackView camera)
    {
        m_Cameras.Remove(camera);
    }

    /// <summary>
    /// The first placed camera with the identifier, or null when none is on the track.
    /// </summary>
    public CameraTrackObjectTrackView FindCamera(string identifier)
    {
        for (int i = 0; i < m_Cameras.Count; i++)
        {
            if (m_Cameras[i].Data.CameraIdentifier == identifier)
            {
                return m_Cameras[i];
            }
        }
        return null;
    }
}
