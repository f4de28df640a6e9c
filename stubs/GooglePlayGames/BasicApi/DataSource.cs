// Stand-in for Google Play Games' DataSource: whether a fetch may answer from the cache.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}
