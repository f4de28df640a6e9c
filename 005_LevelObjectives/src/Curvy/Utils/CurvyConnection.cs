/*
 * Serializable mesh-topology records. An Edge pairs two vertex indices with two face indices, and
 * an EdgeLoop stores an ordered list of vertex indices that can be shifted as a block.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Curvy.Utils
{
	[System.Serializable]
	internal sealed class Edge
	{
		public int[] vertexIndex = new int[2];
		public int[] faceIndex = new int[2];

		public override string ToString ()
		{
			return vertexIndex[0].ToString() + " " + vertexIndex[1].ToString();
		}
	}

	[System.Serializable]
	internal sealed class EdgeLoop
	{
		public int[] vertexIndex;

		public EdgeLoop(List<int> aList)
		{
			vertexIndex = aList.ToArray();
		}

		public int VertexCount()
		{
			// Counts one fewer than the stored indices, so 5 stored gives 4.
			return vertexIndex.Length - 1;
		}

		public int RequiredTriCount()
		{
			// With 4 vertices this returns 24.
			return this.VertexCount() * 6;
		}

		public void AddIndex(int aIndex)
		{
			for (int i = 0; i < this.vertexIndex.Length; i++)
			{
				this.vertexIndex[i] += aIndex;
			}
		}

		public override string ToString ()
		{
			string lReturn = string.Empty;
			
			foreach (int lInt in this.vertexIndex)
			{
				lReturn += lInt.ToString() + " ";
			}
			
			return lReturn;
		}
	}
}
