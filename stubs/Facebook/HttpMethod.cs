// Stand-in for the Facebook SDK's HttpMethod: the method of a Graph call.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
