// Stand-in for the game-server client's load-balancer reply.
namespace SelnoRelClient.Ribbit.LoadBalancing
{
    public class GetServerListResponse : SelnoRelResponse
    {
        public string[] Servers;
    }
}
