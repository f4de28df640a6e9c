// Stand-in for the game-server client's score submission to a competition's leaderboard.
namespace SelnoRelClient.Valteria.Leaderboard
{
    public class SubmitScore : SelnoRelRequest
    {
        public string CompetitionIdentifier;
        public long Score;

        /// <summary>Milliseconds from now that the server keeps the score.</summary>
        public long Expiry;
    }
}
