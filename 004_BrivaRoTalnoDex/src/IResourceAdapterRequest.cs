/*
 * Extends the pollable async-load contract with the asset the load produces.
 */
namespace BrivaRo.TalnoDex
{
    public interface IResourceAdapterRequest : IResourceAsyncOperation
    {
        UnityEngine.Object Asset { get; }
    }
}
