// Stand-in for the game-server client's store item as the client holds it (the items of the store fronts it loads).
namespace SelnoRelClient.Store.Core
{
    public class ClientStoreItem : StoreItem
    {
    }
}
