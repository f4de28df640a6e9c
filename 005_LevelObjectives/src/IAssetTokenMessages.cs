/// <summary>
/// Components of a pooled object that want to know when it leaves or re-enters its pool.
/// </summary>
public interface IAssetTokenMessages
{
    void OnTakenFromPool();
    void OnReturnToPool();
}
