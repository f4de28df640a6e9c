/*
 * Keeps a stack of prebuilt track nodes for one track prefab. Initialise sets the list's capacity
 * to the prefab info's instance count. WarmPools then loads the prefab and fills the list up to
 * that capacity, spreading the work over frames. TakeFromPool and Peek read from the end of the
 * list, and ReturnToPool appends to it, so the most recently returned node is handed out first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

public class TrackNodePool : MonoBehaviour
{
    public TrackServiceProvider serviceProvider;
    public TrackPrefabInfo trackPrefabInfo;
    public TrackBase trackPrefab;
    public List<TrackNode> available;
    public float approxTrackLength;
    // The number of times this pool has been used to play a track.
    // Tracks the instances so that they can regenerate their layouts over multiple runs.
    public int playCount;

    public void Initialise(TrackServiceProvider serviceProvider, TrackPrefabInfo trackPrefabInfo)
    {
        this.serviceProvider = serviceProvider;
        this.trackPrefabInfo = trackPrefabInfo;
        // The list starts empty. Its capacity is the target size that WarmPools fills toward.
        this.available = new List<TrackNode>(trackPrefabInfo.instances);
    }

    public IEnumerator WarmPools(Context resCon, YieldTimer yieldTimer, Action<float> progressCallback = null)
    {
        trackPrefab = ResMan.Instance.LoadObjectWithContext<TrackBase>(resCon, trackPrefabInfo.trackPrefabPath);

        if (trackPrefab == null)
        {
            Debug.LogError(string.Format("WarmObjects - Failed to load path {0}|{1}", resCon, trackPrefabInfo.trackPrefabPath), gameObject);
            yield break;
        }

        // Progress is measured against the slots still empty when warming starts. With 4 slots and
        // none filled, the callback gets 0, 0.25, 0.5 and 0.75.
        int pinIdx_start = available.Count;
        int pinIdx_end = 0;
        TrackNode pin;
        while (available.Count < available.Capacity)
        {
            // The index is 1-based and matches the number used in the node's name.
            pin = CreateInstance(serviceProvider, trackPrefab, trackPrefabInfo, available.Count + 1);
            pin.name = trackPrefab.name + ':' + (available.Count + 1);
            pin.parentPool = this;
            available.Add(pin);

            // The length is measured only from the first node created while the value is still
            // zero.
            if (approxTrackLength == 0)
                approxTrackLength = pin.GetApproxLength();

            pin.transform.parent = transform;
            if (progressCallback != null)
                progressCallback(pinIdx_end / (float)(available.Capacity - pinIdx_start));

            // Yielding for zero seconds resumes on a later frame, which keeps one frame from
            // building every instance.
            if (yieldTimer.ShouldYield())
            {
                yield return new WaitForSeconds(0);
                yieldTimer.ResumedFromYield();
            }
            pinIdx_end++;
        }

    }

    private TrackNode CreateInstance(TrackServiceProvider serviceProvider, TrackBase trackPrefab, TrackPrefabInfo trackPrefabInfo, int idx)
    {
       // Position & create the track node
        TrackNode trackNode         = serviceProvider.CreateTrackNode();
        trackNode.transform.position = Vector3.zero;
       
       // Create the track object
        GameObject trackGO          = UnityEngine.Object.Instantiate(trackPrefab.gameObject);
        TrackBase  track            = trackGO.GetComponent<TrackBase>();
        track.name                  = trackPrefab.name + ":" + idx;
       
       // Initialize the track node
        trackNode.Initialise(serviceProvider, this, track);
        return trackNode;
    }


    public int count
    {
        get { return available.Count; }
    }

    public TrackNode TakeFromPool()
    {
        // The pool must not be empty. On an empty list this index is -1 and the access throws.
        TrackNode node = available[available.Count-1];
        available.RemoveAt(available.Count - 1);
        node.OnTrackTakenFromPool();
       return node;
    }

    public TrackNode Peek()
    {
        return available[available.Count - 1];
    }

    public void ReturnToPool(TrackNode node)
    {
        node.OnTrackReturnToToPool();
        // Deactivating and reparenting the node puts it back in the state the pool stores it in.
        node.gameObject.SetActive(false);
        node.transform.parent = transform;
        available.Add(node);
    }
}
