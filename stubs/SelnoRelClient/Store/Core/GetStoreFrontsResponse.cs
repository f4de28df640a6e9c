// Stand-in for the game-server client's store fronts reply.
namespace SelnoRelClient.Store.Core
{
    public class GetStoreFrontsResponse : SelnoRelResponse
    {
        public StoreFront[] StoreFronts;
    }
}
