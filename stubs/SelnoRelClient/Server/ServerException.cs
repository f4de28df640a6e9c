// Stand-in for the studio's game server: a request the server refused, with the error it answers.
using System;

namespace SelnoRelClient.Server
{
    internal class ServerException : Exception
    {
        readonly SelnoRelError m_Error;

        public ServerException(int code, string message) : base(message)
        {
            m_Error = new SelnoRelError(code, message);
        }

        public SelnoRelError Error
        {
            get { return m_Error; }
        }
    }
}
