// Stand-in for the Facebook SDK's AccessToken: the signed-in user's id and token.
using System;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }

        /// <summary>The token of the signed-in user; null while nobody is signed in.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }
    }
}
