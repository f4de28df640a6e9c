// Stand-in for the game-server client's Facebook sign-out reply.
namespace SelnoRelClient.Facebook.SignIn
{
    public class DisconnectFacebookResponse : SelnoRelResponse
    {
        public bool Disconnected;
    }
}
