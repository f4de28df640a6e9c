// Stand-in for the game-server client's reply with a new anonymous account.
namespace SelnoRelClient.User.Responses
{
    public class CreateAnonymousUserResponse : SelnoRelResponse
    {
        public string AnonymousIdentifier;
    }
}
