// Stand-in for the game-server client's leaderboard entry: one player's score.
using SelnoRelClient.UserAccount.Common;
using UnityEngine;

namespace SelnoRelClient.Leaderboards.Standard
{
    public class LeaderboardEntry
    {
        public BasicSocialUserInformation User;
        public long Score;
        public bool IsMe;

        /// <summary>The player's picture once loaded; the server sends none.</summary>
        public Texture2D Image;
    }
}
