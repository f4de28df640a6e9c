/*
 * Serializable grouping of a name, an integer layer and GameObjects; holds data only.
 */
using System;
using UnityEngine;

[Serializable]
public class LayerSet
{
	public string Name;

	public int Layer;

	public GameObject[] Objects;
}
