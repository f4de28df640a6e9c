// Stand-in for the game-server client's clan leaderboard row.
namespace SelnoRelClient.Daybrook.FacebookClan
{
    public class PlayerLeaderboardEntry
    {
        public int position;
        public string name;
        public long score;

        /// <summary>The address of the player's picture.</summary>
        public string image;
    }
}
