/// <summary>
/// Gives out instances of an asset path, looked up in the themes of a context, last theme first.
/// </summary>
public interface IThemedAssetProvider
{
    bool TryTakeAsset(string assetPath, ResourceMan.Context context, out AssetToken assetToken);
    void TakeAsset(string assetPath, ResourceMan.Context context, out AssetToken assetToken);
}
