// Stand-in for the game-server client's constants.
namespace SelnoRelClient
{
    public static class Consts
    {
        /// <summary>Where the server's Facebook sign-in lives; the stand-in server is in memory, so nothing is ever fetched from it.</summary>
        public const string DEFAULT_SELNOREL_FACEBOOK_LOGIN_URL = "inmemory://selnorel/facebook/login";

        /// <summary>What a user setting holds before anything was stored in it.</summary>
        public const string USER_SETTING_DEFAULT_VALUE = "-";
    }
}
