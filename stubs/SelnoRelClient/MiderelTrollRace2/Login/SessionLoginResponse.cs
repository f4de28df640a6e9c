// Stand-in for the game-server client's sign-in reply: the session and the lowest client version the server accepts.
namespace SelnoRelClient.MiderelTrollRace2.Login
{
    public class SessionLoginResponse : SelnoRelResponse
    {
        public string SessionToken;
        public string RequiredClientVersion;
    }
}
