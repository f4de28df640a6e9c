// Stand-in for the game-server client's request for a new anonymous account, sent once when the device has no identifier.
namespace SelnoRelClient.User.Requests
{
    public class CreateAnonymousUser : SelnoRelRequest
    {
    }
}
