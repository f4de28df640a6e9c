/*
 * Loads through Unity's Resources API with a fixed folder prefix added in front of each path.
 * Asynchronous loads are wrapped in the same request type the default adapter uses.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BrivaRo.TalnoDex
{
    public class ResourceAdapterCustomRoot : IResourceAdapter
    {
        public string CustomRoot { get; private set; }

        public ResourceAdapterCustomRoot(string lCustomRoot)
        {
            if (lCustomRoot.Contains('\\') || lCustomRoot.StartsWith("/"))
            {
                throw new Exception("CustomRootResourcesAdapter did not expect a path containing backslashes, starting with a forward slash or ending without a forward slash '/' ");
            }

            CustomRoot = lCustomRoot.Trim();

            // A non-empty root is made to end in a slash. For example, "Levels" becomes "Levels/",
            // so loading "Boss" requests "Levels/Boss". An empty root adds no prefix at all.
            if (lCustomRoot.Length > 0 && !lCustomRoot.EndsWith("/"))
            {
                CustomRoot = CustomRoot + "/";
            }
        }

        public UnityEngine.Object Load(string lResourcePath, Type lType)
        {
            return Resources.Load(CustomRoot + lResourcePath, lType);
        }

        public IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType)
        {
            return new DefaultResourcesRequest(Resources.LoadAsync(CustomRoot + lResourcePath, lType));
        }
    }
}
