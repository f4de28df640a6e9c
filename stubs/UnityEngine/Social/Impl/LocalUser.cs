// Stand-in for the engine's LocalUser: the device's user of a social platform, signed in or not.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        readonly ISocialPlatform m_Platform;
        string m_UserName = "Uninitialized";
        string m_ID = "0";
        bool m_Authenticated;

        internal LocalUser(ISocialPlatform platform)
        {
            m_Platform = platform;
        }

        public string userName
        {
            get { return m_UserName; }
        }

        public string id
        {
            get { return m_ID; }
        }

        public bool authenticated
        {
            get { return m_Authenticated; }
        }

        public void Authenticate(Action<bool> callback)
        {
            m_Platform.Authenticate(this, callback);
        }

        internal void SignIn(string userName, string id)
        {
            m_UserName = userName;
            m_ID = id;
            m_Authenticated = true;
        }

        internal void SignOut()
        {
            m_Authenticated = false;
        }
    }
}
