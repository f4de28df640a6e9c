using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.LorraNor.Modules.AssetSeparatorModule.Combiners
{
    /// <summary>
    /// Puts separated data back into an object loaded from the project's resources.
    /// </summary>
    public interface ICombiner
    {
        /// <param name="lErrorMessage">Null when nothing went wrong.</param>
        void OnProjectPrefabLoaded(string lResourcePath, Object lObject, Dictionary<string, Object> lLoadedAssets, out string lErrorMessage);
    }
}
