// Stand-in for Google Play Games' ConversionUtils: between the plugin's public and native codes.
using GooglePlayGames.BasicApi;

public static class ConversionUtils
{
    public static NativeTypes.DataSource ConvertDataSource(DataSource source)
    {
        return source == DataSource.ReadNetworkOnly ? NativeTypes.DataSource.NETWORK_ONLY : NativeTypes.DataSource.CACHE_OR_NETWORK;
    }

    public static ResponseStatus ConvertResponseStatus(NativeTypes.FetchStatus status)
    {
        switch (status)
        {
            case NativeTypes.FetchStatus.VALID:
                return ResponseStatus.Success;
            case NativeTypes.FetchStatus.VALID_BUT_STALE:
                return ResponseStatus.SuccessWithStale;
            case NativeTypes.FetchStatus.ERROR_LICENSE_CHECK_FAILED:
                return ResponseStatus.LicenseCheckFailed;
            case NativeTypes.FetchStatus.ERROR_NOT_AUTHORIZED:
                return ResponseStatus.NotAuthorized;
            case NativeTypes.FetchStatus.ERROR_VERSION_UPDATE_REQUIRED:
                return ResponseStatus.VersionUpdateRequired;
            case NativeTypes.FetchStatus.ERROR_TIMEOUT:
                return ResponseStatus.Timeout;
            default:
                return ResponseStatus.InternalError;
        }
    }
}
