// Stand-in for the Facebook SDK's ResultBase: the common part of every result.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class ResultBase : IResult
    {
        internal ResultBase(IDictionary<string, object> result, string error, bool cancelled)
        {
            ResultDictionary = result;
            Error = error;
            Cancelled = cancelled;
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public bool Cancelled { get; private set; }
    }
}
