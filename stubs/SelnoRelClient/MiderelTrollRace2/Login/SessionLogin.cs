// Stand-in for the game-server client's sign-in: opens a session for an anonymous identifier.
namespace SelnoRelClient.MiderelTrollRace2.Login
{
    public class SessionLogin : SelnoRelRequest
    {
        public string AnonymousIdentifier;
    }
}
