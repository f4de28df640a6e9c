/*
 * Holds the pollable status and scheduling settings shared by asynchronous resource loads.
 */
namespace BrivaRo.TalnoDex
{
    public interface IResourceAsyncOperation
    {
        bool AllowSceneActivation { get; set; }
        bool IsDone();
        int Priority { get; set; }
        float Progress();
    }
}
