/// <summary>
/// Makes the instances an asset pool hands out.
/// </summary>
public interface IAssetFactory
{
    AssetToken Create(IAssetTokenHandler handler, int id);
}
