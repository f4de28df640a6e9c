/*
 * Stores an integer step curve: time/value keys kept sorted by time, so lookups and inserts use
 * binary search with the class itself as the time-only comparer. Evaluate returns the value of the
 * latest key at or before the requested time, with no interpolation, and clamps outside the key
 * range. Keys can come from params or from a Unity AnimationCurve, whose times and values are
 * rounded up. They can also be exported back to an AnimationCurve with stepped tangents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cheaper version of an animation curve to be used for ints rather than floats
/// </summary>
[Serializable]
public class IntegerAnimCurve : IComparer<IntegerKeyframe>
{
    /// <summary>
    /// Must stay sorted by ascending time with unique times, or the BinarySearch calls in AddKey,
    /// RemoveKeyAtTime and Evaluate give wrong results; SortKeys restores the order if the list is
    /// filled some other way.
    /// </summary>
    [SerializeField]
    private List<IntegerKeyframe> keys;

    /// <summary>
    /// Evaluate handles only Clamp, ClampForever and Default; any other mode logs an error and
    /// evaluates to 0.
    /// </summary>
    public WrapMode postWrapMode;
    public WrapMode preWrapMode;

    public IntegerAnimCurve(params IntegerKeyframe[] a)
    {
        keys = new List<IntegerKeyframe>();

        // Going through AddKey sorts the input, and a repeated time keeps the later key's value.
        for (int i = 0; i < a.Length; i++)
        {
            AddKey(a[i].time, a[i].value);
        }
    }

    public IntegerAnimCurve(AnimationCurve _curve)
    {
        keys = new List<IntegerKeyframe>();
        FromAnimationCurve(_curve);
    }

    public IntegerAnimCurve()
    {
        keys = new List<IntegerKeyframe>();
    }

    /// <summary>
    /// Compares times only, so keys with equal time but different values count as equal, which lets
    /// BinarySearch find a key by time alone.
    /// </summary>
    public int Compare(IntegerKeyframe x, IntegerKeyframe y)
    {
        if (x.time < y.time)
            return -1;

        if (x.time == y.time)
            return 0;

        return 1;
    }

    public void SortKeys()
    {
        keys.Sort(this);
    }

    public int AddKey(int frameTime, int val)
    {
        IntegerKeyframe keyframe = new IntegerKeyframe();
        keyframe.time = frameTime;
        keyframe.value = val;
        return AddKey(keyframe);
    }

    public void RemoveKeyAtTime(int time)
    {
        // Compare ignores the probe's value; a negative result means no key has this time, and
        // nothing is removed.
        var index = keys.BinarySearch(new IntegerKeyframe()
            {
                time = time,
                value = 0,
            }, this);

        if (index < 0)
            return;

        keys.RemoveAt(index);
    }


    public int Evaluate(int time)
    {
        if (keys.Count == 0)
            return 0; //There are no keys, so zero out always

        int index = keys.BinarySearch(new IntegerKeyframe()
            {
                time = time,
                value = 0,
            }, this);

        if (index >= 0)
        {
            //We are an exact value of one of the keyframes
            return keys[index].value;
        }

        // With keys (0,5) and (10,8): time 4 gives ~1, so index 1, stepped back to key 0,
        // returning 5. Time -3 gives index 0, stepped back to -1, and uses preWrapMode, returning
        // 5. Time 12 gives index 2, equal to Count, and uses postWrapMode, returning 8.
        index = ~index;
        if (index < keys.Count)
        {
            // The complement is the first key after the time, so the key before it is the one in
            // effect.
            index--;

            if (index < 0)
            {
                //We are time is at the start or before, so we want to respect the wrapmode
                switch (preWrapMode)
                {
                    case WrapMode.Clamp:
                    case WrapMode.ClampForever:
                    case WrapMode.Default:
                        return keys[0].value; //Just return the first value
                    default:
                        Debug.LogError("Unsupported PreWrap Mode: " + preWrapMode);
                        return 0;
                }
            }

            return keys[index].value;

        }
        else
        {
            switch (postWrapMode)
            {
                case WrapMode.Clamp:
                case WrapMode.ClampForever:
                case WrapMode.Default:
                    return keys[keys.Count - 1].value; //Just return the last value
                default:
                    Debug.LogError("Unsupported PostWrap Mode: " + postWrapMode);
                    return 0;
            }
        }
    }

    public int AddKey(IntegerKeyframe key)
    {
        // An existing key with the same time is overwritten, keeping times unique; the returned
        // index is the key's position in the sorted list.
        int index = keys.BinarySearch(key, this);
        if (index >= 0)
        {
            keys[index] = key;
        }
        else
        {
            index = ~index;
            keys.Insert(index, key);
        }

        return index;
    }

    public void ClearKeys()
    {
        keys.Clear();
    }

    public int keyCount
    {
        get { return keys.Count; }
    }

    public int GetKeyValue(int index)
    {
        return keys[index].value;
    }

    public int GetKeyTime(int index)
    {
        return keys[index].time;
    }


    public AnimationCurve ToAnimationCurve(bool valuesIsFixed)
    {
        Keyframe[] newKeys = new Keyframe[keys.Count];

        // With valuesIsFixed, both time and value go through FxMath.ToFloat; otherwise the ints
        // are converted to float directly.
        if (valuesIsFixed)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                //Let's assume the slope is infinite
                newKeys[i] = new Keyframe(FxMath.ToFloat(keys[i].time), FxMath.ToFloat(keys[i].value), Mathf.Infinity, 0);
            }
        }
        else
        {
            for (int i = 0; i < keys.Count; i++)
            {
                //Let's assume the slope is infinite
                newKeys[i] = new Keyframe(keys[i].time, keys[i].value, Mathf.Infinity, 0);
            }
        }

        AnimationCurve newCurve = new AnimationCurve(newKeys);
        newCurve.preWrapMode = preWrapMode;
        newCurve.postWrapMode = postWrapMode;

        return newCurve;
    }

    public void FromAnimationCurve(AnimationCurve curve)
    {
        keys.Clear();

        // CeilToInt turns 2.1 into 3 and -2.7 into -2; two source keys at 1.2 and 1.8 both land on
        // time 2, and the second replaces the first.
        for (int i = 0; i < curve.keys.Length; i++)
        {
            //We round up to the nearest ints
            AddKey(Mathf.CeilToInt(curve.keys[i].time), Mathf.CeilToInt(curve.keys[i].value));
        }

        preWrapMode = curve.preWrapMode;
        postWrapMode = curve.postWrapMode;
    }
}
