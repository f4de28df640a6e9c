/// <summary>
/// Collects how many instances of each asset path a layer needs.
/// </summary>
public interface IAssetRequirementBuilder
{
    void Add(string assetPath, int count = 1);
}
