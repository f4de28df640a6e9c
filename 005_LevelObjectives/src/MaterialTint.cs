/*
 * Pairs a name with a Color; [Serializable] lets Unity serialize it inside other objects.
 */
using System;
using UnityEngine;

[Serializable]
public struct MaterialTint
{
	public string Name;

	public Color Color;
}
