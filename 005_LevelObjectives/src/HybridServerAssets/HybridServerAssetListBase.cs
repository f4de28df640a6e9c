/*
 * Base for asset lists: subclasses return the paths treated as hybrid assets and an adapter that
 * loads them.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.TalnoDex;

namespace HybridServerAssets
{
	public abstract class HybridServerAssetListBase : ScriptableObject
	{
		public abstract void GetHybridAssetResourcePaths( out IList<string> outPaths, out IResourceAdapter outResourceAdaptor );

		public abstract IResourceAdapter CreateResourceAdaptor();
	}
}
