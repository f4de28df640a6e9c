// Stand-in for the game-server client's public face of a player: name, social network id and picture address.
namespace SelnoRelClient.UserAccount.Common
{
    public class BasicSocialUserInformation
    {
        public string DisplayName;
        public string NetworkUserId;
        public string ImageUrl;
    }
}
