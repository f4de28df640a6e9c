// Stand-in for the game-server client's signed-in connection: opens a session for the device's anonymous identifier before its requests.
using SelnoRelClient.MiderelTrollRace2.Login;
using SelnoRelClient.Server;
using SelnoRelClient.User.Requests;
using SelnoRelClient.User.Responses;

namespace SelnoRelClient
{
    public class AuthenticatedSelnoRelter : BasicSelnoRelter
    {
        string m_SessionToken;
        string m_SessionIdentifier;
        string m_RequiredClientVersion;

        internal AuthenticatedSelnoRelter(string name) : base(name)
        {
        }

        /// <summary>The lowest client version the server accepts, as its last sign-in said; null before one.</summary>
        public string RequiredClientVersion
        {
            get { return m_RequiredClientVersion; }
        }

        internal override string SessionToken
        {
            get { return m_SessionToken; }
        }

        /// <summary>Signs in, first asking for an anonymous identifier if the device has none; again whenever the identifier changed.</summary>
        internal override SelnoRelError OpenSession()
        {
            string identifier = AnonymousIdentifierManager.CurrentIdentifier;
            if (m_SessionToken != null && m_SessionIdentifier == identifier)
            {
                return null;
            }
            try
            {
                if (string.IsNullOrEmpty(identifier))
                {
                    CreateAnonymousUserResponse created = (CreateAnonymousUserResponse)SelnoRelServer.Process(new CreateAnonymousUser(), null);
                    AnonymousIdentifierManager.SetIdentifier(created.AnonymousIdentifier);
                    identifier = created.AnonymousIdentifier;
                }
                SessionLoginResponse login = (SessionLoginResponse)SelnoRelServer.Process(new SessionLogin { AnonymousIdentifier = identifier }, null);
                m_SessionToken = login.SessionToken;
                m_SessionIdentifier = identifier;
                m_RequiredClientVersion = login.RequiredClientVersion;
                return null;
            }
            catch (ServerException e)
            {
                return e.Error;
            }
        }

        internal override void DropSession()
        {
            m_SessionToken = null;
            m_SessionIdentifier = null;
        }
    }
}
