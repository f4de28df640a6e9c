// Stand-in for the game-server client's connection: hands requests to the spool, which answers them on a later frame.
namespace SelnoRelClient
{
    public class BasicSelnoRelter
    {
        public enum ErrorMode
        {
            /// <summary>Errors go to the request's callback.</summary>
            ReturnError,
            /// <summary>A lost connection or maintenance is shown and the request is sent again once it is over.</summary>
            DisplayMessageAndReconnect,
        }

        public class Options
        {
            public ErrorMode errorMode;

            /// <summary>With no connection the request fails at once with a network error, rather than waiting in the spool.</summary>
            public bool networkErrorAsSelnoRelError;
        }

        readonly string m_Name;

        internal BasicSelnoRelter(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public void Send(SelnoRelRequest request)
        {
            Send(request, null);
        }

        public void Send(SelnoRelRequest request, Options options)
        {
            Send(new SelnoRelRequest[] { request }, options);
        }

        public void Send(SelnoRelRequest[] requests, Options options)
        {
            SelnoRelWWWSpool.Enqueue(this, requests, options ?? new Options());
        }

        /// <summary>The session the requests go out under; null for a connection that does not sign in.</summary>
        internal virtual string SessionToken
        {
            get { return null; }
        }

        internal virtual SelnoRelError OpenSession()
        {
            return null;
        }

        internal virtual void DropSession()
        {
        }
    }
}
