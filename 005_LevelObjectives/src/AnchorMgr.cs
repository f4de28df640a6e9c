/*
 * Walks a transform hierarchy depth-first and indexes each transform whose name starts with the
 * anchor prefix, then answers lookups by that name. InitialiseAnchorsForRoot must run before
 * GetAnchor, because the dictionary is created only there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnchorMgr : MonoBehaviour
{
    private Transform anchorRoot;

    private Dictionary<string, Transform> anchors;

    private static string GetAnchorPrefix()
    {
        return "anchor_";
    }

    public void InitialiseAnchorsForRoot(Transform root)
    {
        this.anchors = new Dictionary<string, Transform>();
        this.CollectAnchors(root, string.Empty, ref this.anchors);
    }

    private void CollectAnchors(Transform current, string path, ref Dictionary<string, Transform> found)
    {
        // The root itself is tested as well as its descendants.
        if (current.name.StartsWith(AnchorMgr.GetAnchorPrefix()))
        {
            Transform transform;
            // On duplicate names the first transform found depth-first is kept, and each later one
            // only logs an error.
            if (!this.anchors.TryGetValue(current.name, out transform))
            {
                this.anchors.Add(current.name, current);
            }
            else
            {
                Debug.LogError("Multiple Anchors Exist With Name Anchor: " + current.name, current.gameObject);
            }
        }
        for (int i = 0; i < current.childCount; i++)
        {
            Transform child = current.GetChild(i);
            this.CollectAnchors(child, path + "->" + current.name, ref found);
        }
    }

    public Transform GetAnchor(string anchorName)
    {
        Transform transform;
        if (this.anchors.TryGetValue(anchorName, out transform))
        {
            return transform;
        }
        // A prefixed but unknown name returns null without logging; only unprefixed names log an
        // error.
        if (!anchorName.StartsWith(AnchorMgr.GetAnchorPrefix()))
        {
            Debug.LogError("Anchor must have " + AnchorMgr.GetAnchorPrefix() + ". Invalid Anchor attempt: " + anchorName);
        }
        return null;
    }
}
