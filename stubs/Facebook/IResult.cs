// Stand-in for the Facebook SDK's IResult: what every call's result carries.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        /// <summary>Null when the call succeeded.</summary>
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        bool Cancelled { get; }
    }
}
