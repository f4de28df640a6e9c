namespace Competitions
{
	public partial class CompetitionController
	{
		/// <summary>
		/// User setting holding the current competition as JSON.
		/// </summary>
		private const string SaveKey = "CompetitionController_CurrentCompetition";
	}
}
