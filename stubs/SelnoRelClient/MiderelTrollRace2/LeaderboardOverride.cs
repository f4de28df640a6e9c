// Stand-in for the game-server client's platform leaderboard kinds.
namespace SelnoRelClient.MiderelTrollRace2
{
    public static class LeaderboardOverride
    {
        public enum LeaderboardType
        {
            EndlessScore,
        }
    }
}
