/*
 * Gathers debug text lines for on-screen watches. Transient entries last one frame, and persistent
 * entries are keyed by id. Entries, persistent watches and traces are accepted only when their
 * filter string is null or empty, or equals the FilterText field. Start sets that field to null,
 * so while it stays null only null or empty filters pass.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class DebugWatch : SingletonMonoBehaviour<DebugWatch>
{
	private string FilterText;
	private List<string> representations;
	private Dictionary<int, string> persistents;
	/// <summary>
	/// Frame number of the last transient entry. A different Time.frameCount on the next AddWatch
	/// clears the list.
	/// </summary>
	private int currentFrame = -1;
	[Conditional("CHEATS")]
	public void Start()
	{
		this.representations = new List<string>();
		this.persistents = new Dictionary<int, string>();
		this.FilterText = null;
	}
	[Conditional("CHEATS")]
	private void Update()
	{
		this.representations.Clear();
	}
	[Conditional("CHEATS")]
	public void OnGUI()
	{
		float num = 0f;
		// Each transient and persistent entry adds 25 units to the running total.
		for (int i = 0; i < this.representations.Count; i++)
		{
			num += 25f;
		}
		foreach (KeyValuePair<int, string> current in this.persistents)
		{
			num += 25f;
		}
	}
	[Conditional("CHEATS")]
	private void _DrawShadow(Rect pos, string txt, Color shadowColor, Color fontColor)
	{
		GUIStyle gUIStyle = new GUIStyle
		{
			normal = 
			{
				textColor = fontColor
			},
			fontSize = 15
		};
		// Four copies are drawn one pixel left, right, up and down in fontColor. The position is
		// restored after each pair, and a final copy goes at the original spot in shadowColor.
		pos.x -= 1f;
		GUI.Label(pos, txt, gUIStyle);
		pos.x += 2f;
		GUI.Label(pos, txt, gUIStyle);
		pos.x -= 1f;
		pos.y -= 1f;
		GUI.Label(pos, txt, gUIStyle);
		pos.y += 2f;
		GUI.Label(pos, txt, gUIStyle);
		pos.y -= 1f;
		gUIStyle.normal.textColor = shadowColor;
		GUI.Label(pos, txt, gUIStyle);
	}
	[Conditional("CHEATS")]
	public void AddWatch(string FilterText, string representation)
	{
		if (FilterText == this.FilterText || string.IsNullOrEmpty(FilterText))
		{
			// The first AddWatch in a new frame empties the list, so entries build up only within
			// one frame. Update also clears it.
			if (this.currentFrame != Time.frameCount)
			{
				this.currentFrame = Time.frameCount;
				this.representations.Clear();
			}
			this.representations.Add(representation);
		}
	}
	[Conditional("CHEATS")]
	public void AddPersistantWatch(int id, string FilterText, string representation)
	{
		if (FilterText == this.FilterText || string.IsNullOrEmpty(FilterText))
		{
			// A repeated id replaces its text instead of adding a second entry.
			if (this.persistents.ContainsKey(id))
			{
				this.persistents[id] = representation;
			}
			else
			{
				this.persistents.Add(id, representation);
			}
		}
	}
	[Conditional("CHEATS")]
	public void Trace(string FilterText, string message)
	{
		if (FilterText == this.FilterText || string.IsNullOrEmpty(FilterText))
		{
			UnityEngine.Debug.Log(string.Format(jf.axu(375770473), FilterText, message, Time.time));
		}
	}
	[Conditional("CHEATS")]
	public static void SpawnInstance()
	{
		// Loads a prefab from Resources by path and instantiates it. Callers never get a reference
		// to the new object.
		UnityEngine.Object.Instantiate(Resources.Load(jf.axu(375770493)));
	}
}
