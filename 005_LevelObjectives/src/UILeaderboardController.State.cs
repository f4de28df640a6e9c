public partial class UILeaderboardController
{
	private partial class State
	{
		/// <summary>
		/// Nothing by default; a state overrides the steps it needs.
		/// </summary>
		public virtual void OnEnterState()
		{
		}

		public virtual void OnLeaveState()
		{
		}

		/// <summary>
		/// Called every frame while the state is current.
		/// </summary>
		public virtual void Update()
		{
		}
	}
}
