public partial class InitControllerState
{
	/// <summary>
	/// Passes the builder's and the level's progress on to the caller.
	/// </summary>
	void OnProgressFunc( float progress )
	{
		if ( progressAction != null )
		{
			progressAction( progress );
		}
	}
}
