// Stand-in for Google Play Games' ConversionUtils (obfuscated as hx): between the plugin's public and native codes.
using GooglePlayGames.BasicApi;

public static class hx
{
    public static dk.dl avr(DataSource source)
    {
        return source == DataSource.ReadNetworkOnly ? dk.dl.NETWORK_ONLY : dk.dl.CACHE_OR_NETWORK;
    }

    public static ResponseStatus avs(dk.ds status)
    {
        switch (status)
        {
            case dk.ds.VALID:
                return ResponseStatus.Success;
            case dk.ds.VALID_BUT_STALE:
                return ResponseStatus.SuccessWithStale;
            case dk.ds.ERROR_LICENSE_CHECK_FAILED:
                return ResponseStatus.LicenseCheckFailed;
            case dk.ds.ERROR_NOT_AUTHORIZED:
                return ResponseStatus.NotAuthorized;
            case dk.ds.ERROR_VERSION_UPDATE_REQUIRED:
                return ResponseStatus.VersionUpdateRequired;
            case dk.ds.ERROR_TIMEOUT:
                return ResponseStatus.Timeout;
            default:
                return ResponseStatus.InternalError;
        }
    }
}
