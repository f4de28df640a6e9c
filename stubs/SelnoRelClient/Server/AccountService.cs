// Stand-in for the studio's game server: anonymous accounts, their sessions and their Facebook links.
using System.Collections.Generic;
using System.Globalization;
using SelnoRelClient.Facebook.SignIn;
using SelnoRelClient.MiderelTrollRace2.Login;
using SelnoRelClient.User.Responses;

namespace SelnoRelClient.Server
{
    internal class AccountService
    {
        public class Account
        {
            public string Identifier;
            public string FacebookUserId;
            public string DisplayName;
        }

        readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        readonly Dictionary<string, string> m_Sessions = new Dictionary<string, string>();
        readonly Dictionary<string, string> m_FacebookLinks = new Dictionary<string, string>();
        int m_NextAccount = 1;
        int m_NextSession = 1;

        public CreateAnonymousUserResponse CreateAnonymousUser()
        {
            string identifier;
            do
            {
                identifier = string.Format(CultureInfo.InvariantCulture, "anon-{0:D6}", m_NextAccount++);
            }
            while (m_Accounts.ContainsKey(identifier));
            m_Accounts.Add(identifier, new Account { Identifier = identifier });
            return new CreateAnonymousUserResponse { AnonymousIdentifier = identifier };
        }

        /// <summary>Opens a session; an identifier the server has not seen (it kept no accounts over a restart) is taken on as a new account.</summary>
        public SessionLoginResponse Login(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ServerException(SelnoRelError.kBadRequest, "No anonymous identifier to sign in with.");
            }
            if (!m_Accounts.ContainsKey(identifier))
            {
                m_Accounts.Add(identifier, new Account { Identifier = identifier });
            }
            SessionLoginResponse response = new SessionLoginResponse();
            response.SessionToken = NewSession(identifier);
            response.RequiredClientVersion = ServerData.Setting<string>("RequiredClientVersion", string.Empty);
            return response;
        }

        public string IdentifierOf(string sessionToken)
        {
            string identifier;
            if (sessionToken == null || !m_Sessions.TryGetValue(sessionToken, out identifier))
            {
                throw new ServerException(SelnoRelError.kSessionExpired, "The session has expired.");
            }
            return identifier;
        }

        public Account Find(string identifier)
        {
            Account account;
            m_Accounts.TryGetValue(identifier, out account);
            return account;
        }

        /// <summary>Links the Facebook user to the caller's account, unless an account already holds that user: then that account is the one the client should use.</summary>
        public ConnectFacebookResponse ConnectFacebook(string identifier, string facebookUserId, string accessToken)
        {
            if (string.IsNullOrEmpty(facebookUserId) || string.IsNullOrEmpty(accessToken))
            {
                throw new ServerException(SelnoRelError.kRefused, "Facebook sign-in refused: no user or access token.");
            }
            string ownerIdentifier;
            if (!m_FacebookLinks.TryGetValue(facebookUserId, out ownerIdentifier))
            {
                Account caller = Find(identifier);
                if (caller.FacebookUserId != null)
                {
                    m_FacebookLinks.Remove(caller.FacebookUserId);
                }
                caller.FacebookUserId = facebookUserId;
                m_FacebookLinks.Add(facebookUserId, identifier);
                ownerIdentifier = identifier;
            }
            Account owner = Find(ownerIdentifier);
            if (owner.DisplayName == null)
            {
                string tail = facebookUserId.Length > 4 ? facebookUserId.Substring(facebookUserId.Length - 4) : facebookUserId;
                owner.DisplayName = "Skater " + tail;
            }
            ConnectFacebookResponse response = new ConnectFacebookResponse();
            response.DisplayName = owner.DisplayName;
            response.ExistingIdentifier = ownerIdentifier;
            response.NewAccessToken = NewSession(ownerIdentifier);
            return response;
        }

        public DisconnectFacebookResponse DisconnectFacebook(string identifier, string facebookUserId)
        {
            string ownerIdentifier;
            bool disconnected = !string.IsNullOrEmpty(facebookUserId) && m_FacebookLinks.TryGetValue(facebookUserId, out ownerIdentifier) && ownerIdentifier == identifier;
            if (disconnected)
            {
                m_FacebookLinks.Remove(facebookUserId);
                Find(identifier).FacebookUserId = null;
            }
            return new DisconnectFacebookResponse { Disconnected = disconnected };
        }

        string NewSession(string identifier)
        {
            string token = string.Format(CultureInfo.InvariantCulture, "session-{0}-{1}", m_NextSession++, identifier);
            m_Sessions.Add(token, identifier);
            return token;
        }
    }
}
