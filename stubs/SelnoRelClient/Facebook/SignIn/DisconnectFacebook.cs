// Stand-in for the game-server client's Facebook sign-out: unlinks the Facebook user from the player's account.
namespace SelnoRelClient.Facebook.SignIn
{
    public class DisconnectFacebook : SelnoRelRequest
    {
        public string UserId;

        /// <summary>Whether the server removed a link; set when the answer comes.</summary>
        public bool disconnected;

        internal override void OnCompleted()
        {
            DisconnectFacebookResponse response = selnorelResponse as DisconnectFacebookResponse;
            disconnected = selnorelError == null && response != null && response.Disconnected;
        }
    }
}
