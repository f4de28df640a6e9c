// Stand-in for the game-server client's connection registry: one signed-in connection a name, the default under null.
using System.Collections.Generic;

namespace SelnoRelClient
{
    public class SelnoRelterManager
    {
        const string kDefaultName = "default";

        static SelnoRelterManager s_Instance;

        readonly Dictionary<string, AuthenticatedSelnoRelter> m_SelnoRelters = new Dictionary<string, AuthenticatedSelnoRelter>();

        public static SelnoRelterManager Instance
        {
            get
            {
                SelnoRelServer.Ensure();
                if (s_Instance == null)
                {
                    s_Instance = new SelnoRelterManager();
                }
                return s_Instance;
            }
        }

        public AuthenticatedSelnoRelter this[string name]
        {
            get
            {
                string key = name ?? kDefaultName;
                AuthenticatedSelnoRelter selnoRelter;
                if (!m_SelnoRelters.TryGetValue(key, out selnoRelter))
                {
                    selnoRelter = new AuthenticatedSelnoRelter(key);
                    m_SelnoRelters.Add(key, selnoRelter);
                }
                return selnoRelter;
            }
        }

        public BasicSelnoRelter GetSelnoRelter(string name = null)
        {
            return this[name];
        }

        /// <summary>The build flavour whose cached data the client ships with.</summary>
        public string ClientBuildType
        {
            get { return "Standard"; }
        }

        internal static void ResetState()
        {
            s_Instance = null;
        }
    }
}
