/*
 * Static GameObject helpers: one duplicates a set of scene objects while keeping their place in
 * the hierarchy, and the others fetch-or-add a component, test for one, or look for one on a named
 * child. Duplicate temporarily moves the chosen objects under a throwaway parent, clones that
 * parent with Object.Instantiate, detaches the clones and then puts the originals back.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExt {
    public static void DuplicateSelected() {
    }

    /// <summary>
    /// Inputs are filtered first: nulls, repeated references and objects below another chosen
    /// object are dropped, since cloning the ancestor already copies them. For example, [A, A,
    /// child of A, null] returns a single clone of A.
    /// </summary>
    public static List<GameObject> Duplicate( GameObject[] objs ) {
        List<GameObject> orig_objs = new List<GameObject>( objs );
        bool[] skipped = new bool[orig_objs.Count];
        // skip nulls, duplicates and descendants of other objects
        for (int i = 0; i < orig_objs.Count; i++) {
            if (orig_objs[i] == null) {
                skipped[i] = true;
            }
            if (skipped[i]) {
                continue;
            }
            for (int j = 0; j < orig_objs.Count; j++) {
                if (j == i) {
                    continue;
                }
                else if (orig_objs[j] == null) {
                    skipped[j] = true;
                }
                else if (orig_objs[j] == orig_objs[i]) {
                    skipped[j] = true;
                }
                else if (orig_objs[j].transform.IsDescendantOf( orig_objs[i].transform )) {
                    skipped[j] = true;
                }
            }
        }
        // Removes from the end so the indices still to be checked stay valid.
        for (int i = orig_objs.Count; --i >= 0; ) {
            if (skipped[i]) {
                orig_objs.RemoveAt( i );
            }
        }

        // orig_par ends as the shared parent when every kept object has the same one, and null
        // otherwise; with one object it is that object's parent.
        Transform[] orig_parents = new Transform[orig_objs.Count];
        Transform orig_par = null;
        for (int i = 0; i < orig_objs.Count; i++) {
            orig_parents[i] = orig_objs[i].transform.parent;
            if (i == 0) {
                orig_par = orig_parents[i];
            }
            else if (orig_parents[i] != orig_par) {
                orig_par = null;
            }
        }

        // place them into a dummy parent
        GameObject dummy_parent = new GameObject();
        for (int i = 0; i < orig_objs.Count; i++) {
            orig_objs[i].transform.parent = dummy_parent.transform;
        }

        // duplicate the dummy parent to get copies of and outside of its children
        GameObject duped_objs = (GameObject)Object.Instantiate( dummy_parent );

        List<GameObject> new_objs = new List<GameObject>();
        foreach (Transform tf in duped_objs.transform) {
            if (duped_objs != tf.gameObject) {
                new_objs.Add( tf.gameObject );
            }
        }
        // detach the objects so we can destroy the dummy parent
        duped_objs.transform.DetachChildren();
        // DetachChildren leaves the clones at the scene root; they move under orig_par only when
        // all originals shared a parent.
        if (orig_par != null) {
            foreach (GameObject ob in new_objs) {
                ob.transform.parent = orig_par;
            }
        }

        Object.DestroyImmediate( duped_objs ); // remove the copied dummy parent

        // fix the hierarchy
        for (int i = 0; i < orig_objs.Count; i++) {
            // The originals go back to their saved parents before the dummy is destroyed, since
            // destroying it would also destroy its children.
            orig_objs[i].transform.parent = orig_parents[i];
        }

        Object.DestroyImmediate( dummy_parent ); // remove the original dummy parent

        return new_objs;
    }

    // ref: http://answers.unity3d.com/questions/357033/unity3d-and-c-sharp-generics.html
    public static T GetOrAddComponent<T>(
        this GameObject obj
    ) where T : Component {
        // Returns the existing T or adds one; Unity's == null treats a destroyed component as
        // missing too.
        T req = obj.GetComponent<T>();
        if( req == null ) {
            return obj.AddComponent<T>();
        }
        return req;
    }

    // ref: http://answers.unity3d.com/questions/357033/unity3d-and-c-sharp-generics.html
    public static bool TryGetComponent<T>(
        this GameObject       obj,
        out T            component
    ) where T : Component {
        // The result follows Unity's null comparison, so a destroyed component also returns false.
        component = obj.GetComponent<T>();
        return component != null;
    }

    // ref: http://answers.unity3d.com/questions/357033/unity3d-and-c-sharp-generics.html
    public static T GetComponentOfChild<T>(
        this GameObject obj,
        string childName
    ) where T : Component {
        // Returns null both when no child matches the name or path and when the child has no T.
        Transform child = obj.transform.Find( childName );
        if( child != null ) {
            return child.GetComponent<T>();
        }
        return null;
    }
}
