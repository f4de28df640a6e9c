using UnityEngine;

/// <summary>
/// Where an AssetToken goes back to when it is returned.
/// </summary>
public interface IAssetTokenHandler
{
    void Return(AssetToken token);

    /// <summary>
    /// The transform free instances are kept under; a handler that keeps none has none.
    /// </summary>
    Transform parentTransform { get { return null; } }
}
