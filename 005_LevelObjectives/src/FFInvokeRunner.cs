using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the calls scheduled by FFInvokeExtensions. It lives on its own hidden object, which it
/// creates when first needed, so the calls do not depend on their owner's object being active.
/// </summary>
public class FFInvokeRunner : MonoBehaviour
{
	class Entry
	{
		public MonoBehaviour m_Owner;
		public Action m_Key;
		public Action m_Call;
		public bool m_ByFrame;
		public float m_Time;
		public int m_Frame;
	}

	static FFInvokeRunner sm_Instance;

	List<Entry> m_Entries = new List<Entry>();

	public static FFInvokeRunner Instance
	{
		get
		{
			if (sm_Instance == null)
			{
				GameObject go = new GameObject("FFInvokeRunner");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				sm_Instance = go.AddComponent<FFInvokeRunner>();
			}
			return sm_Instance;
		}
	}

	/// <summary>
	/// key is what Cancel matches against; null makes the call impossible to cancel.
	/// </summary>
	public void AddAfterTime(MonoBehaviour owner, Action key, Action call, float delay)
	{
		Entry entry = new Entry();
		entry.m_Owner = owner;
		entry.m_Key = key;
		entry.m_Call = call;
		entry.m_ByFrame = false;
		// Game time, as the engine's Invoke uses.
		entry.m_Time = Time.time + delay;
		m_Entries.Add(entry);
	}

	public void AddAfterFrames(MonoBehaviour owner, Action key, Action call, int frames)
	{
		Entry entry = new Entry();
		entry.m_Owner = owner;
		entry.m_Key = key;
		entry.m_Call = call;
		entry.m_ByFrame = true;
		entry.m_Frame = Time.frameCount + Mathf.Max(frames, 0);
		m_Entries.Add(entry);
	}

	/// <summary>
	/// Actions made from the same method of the same object are equal, so a fresh delegate of the
	/// method that was scheduled cancels it.
	/// </summary>
	public void Cancel(MonoBehaviour owner, Action key)
	{
		m_Entries.RemoveAll(e => ReferenceEquals(e.m_Owner, owner) && e.m_Key != null && e.m_Key.Equals(key));
	}

	void Update()
	{
		// Calls may schedule or cancel others, so the pass works on a copy and checks each entry is
		// still waiting before it runs.
		Entry[] entries = m_Entries.ToArray();
		for (int i = 0; i < entries.Length; i++)
		{
			Entry entry = entries[i];
			if (!m_Entries.Contains(entry))
			{
				continue;
			}
			if (entry.m_Owner == null)
			{
				m_Entries.Remove(entry);
				continue;
			}
			bool due = entry.m_ByFrame ? Time.frameCount >= entry.m_Frame : Time.time >= entry.m_Time;
			if (!due)
			{
				continue;
			}
			m_Entries.Remove(entry);
			try
			{
				entry.m_Call();
			}
			catch (Exception e)
			{
				Debug.LogException(e, entry.m_Owner);
			}
		}
	}
}
