// Stand-in for Google Play Games' native status types: the codes the native quest calls answer with.
public static class NativeTypes
{
    /// <summary>Where a native fetch reads from.</summary>
    public enum DataSource
    {
        CACHE_OR_NETWORK = 1,
        NETWORK_ONLY = 2
    }

    /// <summary>How a native UI call ended.</summary>
    public enum UiStatus
    {
        VALID = 1,
        ERROR_INTERNAL = -2,
        ERROR_NOT_AUTHORIZED = -3,
        ERROR_VERSION_UPDATE_REQUIRED = -4,
        ERROR_TIMEOUT = -5,
        ERROR_CANCELED = -6,
        ERROR_UI_BUSY = -12
    }

    /// <summary>How a native milestone claim ended.</summary>
    public enum ClaimMilestoneStatus
    {
        VALID = 1,
        ERROR_INTERNAL = -2,
        ERROR_NOT_AUTHORIZED = -3,
        ERROR_TIMEOUT = -5,
        ERROR_MILESTONE_ALREADY_CLAIMED = -15,
        ERROR_MILESTONE_CLAIM_FAILED = -16
    }

    /// <summary>How a native quest acceptance ended.</summary>
    public enum AcceptStatus
    {
        VALID = 1,
        ERROR_INTERNAL = -2,
        ERROR_NOT_AUTHORIZED = -3,
        ERROR_TIMEOUT = -5,
        ERROR_QUEST_NO_LONGER_AVAILABLE = -13,
        ERROR_QUEST_NOT_STARTED = -14
    }

    /// <summary>How a native fetch ended.</summary>
    public enum FetchStatus
    {
        VALID = 1,
        VALID_BUT_STALE = 2,
        ERROR_LICENSE_CHECK_FAILED = -1,
        ERROR_INTERNAL = -2,
        ERROR_NOT_AUTHORIZED = -3,
        ERROR_VERSION_UPDATE_REQUIRED = -4,
        ERROR_TIMEOUT = -5
    }
}
