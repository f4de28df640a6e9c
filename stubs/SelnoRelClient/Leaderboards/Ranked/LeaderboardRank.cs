// Stand-in for the game-server client's ranked band: the entries of one trophy band and the best score in it.
using SelnoRelClient.Leaderboards.Standard;

namespace SelnoRelClient.Leaderboards.Ranked
{
    public class LeaderboardRank
    {
        /// <summary>1 is the best band.</summary>
        public int RankIndex;

        /// <summary>The best score in the band; a score must beat the next band's boundary to reach this band.</summary>
        public long RankBoundary;

        /// <summary>Best first; null when the band is empty.</summary>
        public LeaderboardEntry[] Entries;
    }
}
