// Stand-in for the Facebook SDK's GraphResult.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    internal class GraphResult : ResultBase, IGraphResult
    {
        internal GraphResult(IDictionary<string, object> result, string error, Texture2D texture) : base(result, error, false)
        {
            Texture = texture;
        }

        public Texture2D Texture { get; private set; }
    }
}
