// Stand-in for the Facebook SDK's FacebookDelegate: the callback that receives a call's result.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
