/*
 * Presents an asset that is already loaded as a finished request, so code written for asynchronous
 * loads can accept a synchronous result.
 */
using UnityEngine;

namespace BrivaRo.TalnoDex
{
    public class InstantResourceRequest : IResourceAdapterRequest
    {
        public InstantResourceRequest(UnityEngine.Object lAsset)
        {
            Asset = lAsset;
        }

        public Object Asset { get; private set; }
        public bool AllowSceneActivation { get; set; }

        public bool IsDone()
        {
            return true;
        }

        public int Priority { get; set; }

        public float Progress()
        {
            // Reports full progress, consistent with IsDone.
            return 1;
        }
    }
}
