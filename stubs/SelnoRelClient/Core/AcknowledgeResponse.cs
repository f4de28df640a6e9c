// Stand-in for the game-server client's reply to a request that carries nothing back but its success.
namespace SelnoRelClient
{
    public class AcknowledgeResponse : SelnoRelResponse
    {
    }
}
