// Stand-in for the game-server client's Facebook sign-in reply: the account that holds the Facebook user, its name and a new session.
namespace SelnoRelClient.Facebook.SignIn
{
    public class ConnectFacebookResponse : SelnoRelResponse
    {
        public string DisplayName;
        public string ExistingIdentifier;
        public string NewAccessToken;
    }
}
