// Stand-in for the game-server client's Facebook sign-in: links the Facebook user to the player's account.
namespace SelnoRelClient.Facebook.SignIn
{
    public class ConnectFacebook : SelnoRelRequest
    {
        public string UserId;
        public string AccessToken;

        public ConnectFacebook()
        {
        }

        public ConnectFacebook(string userId, string accessToken)
        {
            UserId = userId;
            AccessToken = accessToken;
        }
    }
}
