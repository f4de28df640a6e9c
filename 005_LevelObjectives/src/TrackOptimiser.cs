/*
 * Counts, per frame, how many track objects of each marked type are enabled and disabled, and
 * answers whether another may be enabled or disabled under per-type limits. Marked types are found
 * by scanning every loaded assembly for TrackOptimiserTypeAttribute. Limits are saved as
 * name/count lists for Unity serialization and rebuilt into type dictionaries after loading.
 * Counters live in a ring of FrameInfo slots: callers check CanEnableThisFrame or
 * CanDisableThisFrame, then report with OnTrackObjectEnabled or OnTrackObjectDisabled, and
 * LateUpdate folds the current slot into a running maximum before moving on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using UnityEngine;

public class TrackOptimiser : SingletonMonoBehaviour<TrackOptimiser>, ISerializationCallbackReceiver
{

    /// <summary>
    /// Number of ring slots; with 1, the same slot is cleared and reused every frame.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    int frameHistorySize = 1;

    [HideInInspector]
    [SerializeField]
    List<TypeCount> m_Serialized_EnableLimit;

    [HideInInspector, SerializeField]
    List<TypeCount> m_Serialized_DisableLimit;

	[SerializeField] [HideInInspector]
	public bool useLimits = true;

	[HideInInspector] [SerializeField]
	public FrameInfo frameHistoryMax;

    [HideInInspector] [SerializeField]
    FrameInfo[] frameHistory;

    /// <summary>
    /// Per-type limit on enables in one frame; a limit of 0 or less means unlimited.
    /// </summary>
    Dictionary<Type, int> m_EnableLimit;
    public Dictionary<Type, int> EnableLimit => m_EnableLimit;
    Dictionary<Type, int> m_DisableLimit;
    public Dictionary<Type, int> DisableLimit => m_DisableLimit;

    public void OnAfterDeserialize ()
    {
        if (m_Serialized_EnableLimit == null) { m_EnableLimit = null;  }
        else { m_EnableLimit = LimitsFromList (m_Serialized_EnableLimit); }
        if (m_Serialized_DisableLimit == null) {  m_DisableLimit = null; }
        else { m_DisableLimit = LimitsFromList (m_Serialized_DisableLimit); }
    }
    public void OnBeforeSerialize ()
    {
        m_Serialized_EnableLimit = LimitsToList (m_EnableLimit);
        m_Serialized_DisableLimit = LimitsToList (m_DisableLimit);
    }

    /// <summary>
    /// Each stored name is resolved among the marked types, and unknown names are logged and
    /// dropped. Every marked type missing from the list is then added with 0 (unlimited), e.g. list
    /// {A:3} with types A and B gives {A:3, B:0}. Two entries resolving to the same type make Add
    /// throw.
    /// </summary>
    Dictionary<Type, int> LimitsFromList (List<TypeCount> counts)
    {
        if (counts == null) {
            return null;
        }
        UpdateTypes (false);
        var limits = new Dictionary<Type, int> (counts.Count);
        for (int i = 0; i < counts.Count; i++) {
            Type type = FindType (counts[i].TypeName);
            if (type == null) {
                Debug.LogError (String.Format ("Could not find a type with the name '{0}'", counts[i].TypeName), gameObject);
                continue;
            }
            limits.Add (type, counts[i].Count);
        }
        for (int i = 0; i < m_Types.Length; i++) {
            if (!limits.ContainsKey (m_Types[i])) {
                limits.Add (m_Types[i], 0);
            }
        }
        return limits;
    }
    /// <summary>
    /// Only Type.Name is stored, without namespace, matching the simple-name lookup in FindType.
    /// </summary>
    List<TypeCount> LimitsToList (Dictionary<Type, int> limits)
    {
        if (limits == null) {
            return null;
        }
        var counts = new List<TypeCount> (limits.Count);
        var entries = limits.GetEnumerator ();
        while (entries.MoveNext ()) {
            counts.Add (new TypeCount {
                Count = entries.Current.Value,
                TypeName = entries.Current.Key.Name
            });
        }
        return counts;
    }
    /// <summary>
    /// The inherit flag is set, so an attribute inherited from a base class also counts where the
    /// attribute permits it.
    /// </summary>
    public Type[] GetTypes ()
    {
        var types = new List<Type> ();
        AppDomain.CurrentDomain.GetAssemblies ().ToList ().ForEach (delegate (Assembly assembly) {
            foreach (var type in assembly.GetTypes())
            {
                if (type.GetCustomAttributes(typeof(TrackOptimiserTypeAttribute), true).Length > 0) {
                    types.Add (type);
                }
            }
        });
        return types.ToArray ();
    }

    Type[] m_Types;

	/// <summary>
	/// Scanning is done once and cached; pass force to rescan.
	/// </summary>
	public void UpdateTypes (bool force = false) {
		if (m_Types == null || force) {
            m_Types = GetTypes ();
        }
    }

    /// <summary>
    /// Returns the first marked type with that simple name, or null.
    /// </summary>
    private Type FindType (string typeName)
    {
        UpdateTypes ();
        for (int i = 0; i < m_Types.Length; i++) {
            if (m_Types[i].Name == typeName) {
                return m_Types[i];
            }
        }
        return null;
    }

    public override void Awake ()
    {
        base.Awake ();

		UpdateTypes ();

		// Every slot and the maximum are keyed by the type set found here, and the counter
		// increments depend on those keys being present.
		frameHistory = new FrameInfo[frameHistorySize];
		for (int i = 0; i < frameHistorySize; i++) {
			frameHistory[i] = new FrameInfo (m_Types);
		}
		frameHistoryMax = new FrameInfo (m_Types);
	}

	public void OnTrackObjectEnabled (ITrackObjectData objectData)
	{
		var frame = PeekFrameInfo ();
		frame.OnEnabled (objectData.GetType ());
	}
	public bool CanEnableThisFrame (ITrackObjectData objectData)
	{
		// With limits off, every request is allowed.
		if (!useLimits) return true;
		var type = objectData.GetType ();
		// The indexer throws for a data type that is not marked. With limit 3 and 3 already
		// enabled this frame the answer is false; with limit 0 it is always true.
		int limit = m_EnableLimit[type];
		return limit <= 0 || PeekFrameInfo ().enabled[type] < limit;
	}
	public bool CanDisableThisFrame (ITrackObjectData objectData)
	{
		if (!useLimits) return true;
		var type = objectData.GetType ();
		int limit = m_DisableLimit[type];
		return limit <= 0 || PeekFrameInfo ().disabled[type] < limit;
	}
	public void OnTrackObjectDisabled (ITrackObjectData objectData)
	{
		var frame = PeekFrameInfo ();
        frame.OnDisable(objectData.GetType());
	}

	public FrameInfo PeekFrameInfo ()
	{
		return frameHistory[m_FrameIndex];
	}

	int m_FrameIndex;

    /// <summary>
    /// With 3 slots, index 2 advances to 3 and wraps to 0. The slot being left is merged into the
    /// maximum before the next slot is cleared for the new frame.
    /// </summary>
    FrameInfo AdvanceFrame ()
    {
        var current = PeekFrameInfo();
        frameHistoryMax.Max(current);
        m_FrameIndex++;
        if (m_FrameIndex >= frameHistory.Length) {
            m_FrameIndex = 0;
        }
        var next = PeekFrameInfo();
        next.Reset();
        return next;
    }

	void LateUpdate () => AdvanceFrame ();

    /// <summary>
    /// Clears the maximum and all slots, but m_FrameIndex is left where it is.
    /// </summary>
    public void Reset () {
		frameHistoryMax.Reset ();
        for (int i = 0; i < frameHistorySize; i++) {
            frameHistory[i].Reset ();
        }
    }

    /// <summary>
    /// Enable and disable counts for one frame, per type and in total. Every type starts at 0 so
    /// the ++ in OnEnabled and OnDisable finds its key.
    /// </summary>
    [Serializable]
    public class FrameInfo
    {
        public Dictionary<Type, int> enabled;
		public Dictionary<Type, int> disabled;
        public int totalEnabled;
        public int totalDisabled;

		Type[] m_Types;

        public FrameInfo (Type[] types)
        {
            m_Types = types;
            enabled = new Dictionary<Type, int> (types.Length);
            disabled = new Dictionary<Type, int> (types.Length);
            Initialise (enabled);
            Initialise (disabled);
        }

        public void Initialise (Dictionary<Type, int> dict)
        {
            for (int i = 0; i < m_Types.Length; i++) {
                if (dict.ContainsKey(m_Types[i])) {
                    dict [m_Types [i]] = 0;
                }
                else {
                    dict.Add(m_Types[i], 0);
               }
            }
        }

        public void OnEnabled (Type type)
        {
            totalEnabled++;
			enabled[type]++;
        }

        public void OnDisable (Type type)
        {
            totalDisabled++;
            disabled[type]++;
        }
        
		void Reset (Dictionary<Type, int> counts)
        {
            for (int i = 0; i < m_Types.Length; i++) {
                counts[m_Types[i]] = 0;
            }
        }

        /// <summary>
        /// Raises each target entry to the source's value when that is larger; both dictionaries
        /// must hold the same key set.
        /// </summary>
        public void Max (Dictionary<Type, int> target, Dictionary<Type, int> source) {
            if (target.Count != source.Count) {
                throw new Exception ("bad sizes");
            }
            var dict = source.GetEnumerator ();
            while (dict.MoveNext ()) {
                target[dict.Current.Key] = Mathf.Max (dict.Current.Value, target[dict.Current.Key]);
            } 
        }

        public void Reset ()
        {
            totalDisabled = 0;
            totalEnabled = 0;
            Reset (enabled);
            Reset (disabled);
        }

        /// <summary>
        /// Each total and each type is maxed on its own, so the maximum's values can come from
        /// different frames.
        /// </summary>
        public void Max (FrameInfo other)
        {
            if (other.totalEnabled > totalEnabled) {
				totalEnabled = other.totalEnabled;
			}
            if (other.totalDisabled > totalDisabled) {
                totalDisabled = other.totalDisabled;
            }
			Max (enabled, other.enabled);
			Max (disabled, other.disabled);
        }
    }

    /// <summary>
    /// Serialized form of one limit entry.
    /// </summary>
    [Serializable]
    sealed class TypeCount
    {
        public string TypeName;
        public int Count;
    }
}
