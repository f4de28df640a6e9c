// Stand-in for Google Play Games' ResponseStatus: how a fetch from the game service ended.
namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }
}
