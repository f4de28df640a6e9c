// Stand-in for the Facebook SDK's AppLinkResult: no link, as for an app opened from its icon.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class AppLinkResult : ResultBase, IAppLinkResult
    {
        internal AppLinkResult() : base(new Dictionary<string, object>(), null, false)
        {
            Extras = new Dictionary<string, object>();
        }

        public string Url { get; private set; }

        public string TargetUrl { get; private set; }

        public string Ref { get; private set; }

        public IDictionary<string, object> Extras { get; private set; }
    }
}
