// Stand-in for the game-server client's load-balancer request: which servers answer this client.
namespace SelnoRelClient.Ribbit.LoadBalancing
{
    public class GetServerList : SelnoRelRequest
    {
    }
}
