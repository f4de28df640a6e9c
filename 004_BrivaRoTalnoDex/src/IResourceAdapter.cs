using UnityEngine;
using System;

namespace BrivaRo.TalnoDex
{
    /// <summary>
    /// This interface defines an Object that can load resources.
    /// </summary>
    public interface IResourceAdapter
    {
        /// <summary>
        /// Loads at once and may return null when nothing matches the path and type.
        /// </summary>
        UnityEngine.Object Load(string lResourcePath, Type lType);
        IResourceAdapterRequest LoadAsync(string lResourcePath, Type lType);
    }
}
