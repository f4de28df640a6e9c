// Stand-in for the engine's ILocalUser: the user on this device, who signs in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        bool authenticated { get; }
    }
}
