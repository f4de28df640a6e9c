/*
 * Serializable holder for two integer fields, with no logic of its own.
 */
using System;

[Serializable]
public class LayerIgnore
{
	public int A;

	public int B;
}
