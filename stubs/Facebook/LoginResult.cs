// Stand-in for the Facebook SDK's LoginResult.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class LoginResult : ResultBase, ILoginResult
    {
        internal LoginResult(IDictionary<string, object> result, string error, bool cancelled) : base(result, error, cancelled)
        {
        }
    }
}
