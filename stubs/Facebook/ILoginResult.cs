// Stand-in for the Facebook SDK's ILoginResult: the result of a login.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
