/*
 * Keeps a list of the names of "Zone"-tagged trigger colliders this object is inside, adding a
 * name on enter and removing it on exit. Names are checked against the zone metadata held by
 * TrackLevelZoneMgr, but an unknown zone is only logged and is still tracked. The same name can
 * appear more than once for overlapping colliders, and each exit removes one occurrence. When the
 * game controller reports that the level has ended, the list is emptied.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackLevelZoneDetector : MonoBehaviour
{
    [Tooltip("Editor only. If true, Unity will pause when a zone is entered and exited, and the zone will be logged")]
    [SerializeField]
    private bool m_EditorPauseOnZone;
    [SerializeField]
    private bool m_ShowDebugOverlay;
    private List<string> m_WorkingList = new List<string>();

    private void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += new System.Action(this.HandleOnLevelEnd);
        // Cleared at start, so pausing on zones happens only if the flag is turned on again
        // afterwards.
        this.m_EditorPauseOnZone = false;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Zone"))
            return;
        this.CheckColliderValid(other);
        this.AddActiveZone(other.name);
    }

    public void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Zone"))
            return;
        this.CheckColliderValid(other);
        if (this.RemoveActiveZone(other.name))
            return;
        Debug.LogError(string.Format("Zone collider: {0}, has exited a zone when player is not in a zone. Has the collider been exited twice?", other.name), other);
    }

    /// <summary>
    /// True if the name occurs at least once, however many times it was entered.
    /// </summary>
    public bool IsZoneActive(string _zoneName)
    {
        return this.m_WorkingList.IndexOf(_zoneName) != -1;
    }

    public bool CheckColliderValid(Collider other)
    {
        if (this.IsZoneValid(other.name))
            return true;
        Debug.LogError(string.Format("{0} zone needs to be added to ZoneMeta data", other.name), other.gameObject);
        return false;
    }

    public bool IsZoneValid(string zoneName)
    {
        return SingletonMonoBehaviour<TrackLevelZoneMgr>.Instance.Data.GetZoneMeta(zoneName) != null;
    }

    private void AddActiveZone(string zoneName)
    {
        this.m_WorkingList.Add(zoneName);
        if (!this.m_EditorPauseOnZone)
            return;
        Debug.Log("Adding active zone: " + zoneName);
        Debug.Break();
    }

    /// <summary>
    /// Removes the last occurrence of the name, and returns false when the name is not present.
    /// </summary>
    private bool RemoveActiveZone(string zoneName)
    {
        if (this.m_EditorPauseOnZone)
        {
            Debug.Log("Removing active zone: " + zoneName);
            Debug.Break();
        }
        int index = this.m_WorkingList.LastIndexOf(zoneName);
        if (index == -1)
            return false;
        this.m_WorkingList.RemoveAt(index);
        return true;
    }

    /// <summary>
    /// Walks from the end, so the entry at count is always the last one left. Each removal then
    /// takes exactly that entry and leaves the entries not yet visited in place.
    /// </summary>
    private void HandleOnLevelEnd()
    {
        int count = this.m_WorkingList.Count;
        while (--count >= 0)
            this.RemoveActiveZone(this.m_WorkingList[count]);
    }
}
