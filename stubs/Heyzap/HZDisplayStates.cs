// Stand-in for the texts Heyzap's display listeners receive; a host may set them to the texts the game compares against.
namespace Heyzap
{
    public static class HZDisplayStates
    {
        public static string Show = "show";
        public static string Hide = "hide";
        public static string Failed = "failed";
        public static string Available = "available";
        public static string FetchFailed = "fetch_failed";
        public static string IncentivizedResultComplete = "incentivized_result_complete";
    }
}
