namespace Competitions
{
    /// <summary>
    /// Stage of a competition: the player qualifies first, then competes on the leaderboard. The
    /// name is saved as text, so renaming a value loses saved competitions.
    /// </summary>
    public enum CompetitionState
    {
        Qualifying,
        Competing,
        Win
    }
}
