// Stand-in for the engine's IUserProfile: a user of a social platform.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }
    }
}
