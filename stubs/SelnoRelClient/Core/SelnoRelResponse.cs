// Stand-in for the game-server client's response base: what the server sent back for one request.
namespace SelnoRelClient
{
    public abstract class SelnoRelResponse
    {
    }
}
